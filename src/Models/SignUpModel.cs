/*
 * Posts the whole new User as JSON and returns the server's long result; the response buffer is
 * capped at 256000 bytes.
 */
namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class SignUpModel
	{
		const string ApiControllerName = "SignUpApi";

		public async Task<RootObject<long>> PostAsync(User user)
		{
			ModelBase<long> modelBase = new ModelBase<long>(ApiControllerName, 256000L);
			return await modelBase.PostAsync(user, new Dictionary<string, object>());
		}
	}
}
