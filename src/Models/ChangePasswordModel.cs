/*
 * Posts a new password to the ChangePasswordApi controller and returns a wrapped bool.
 */
namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	
	class ChangePasswordModel
	{
		const string ApiControllerName = "ChangePasswordApi";

		public async Task<Entities.RootObject<bool>> PostAsync(string password)
		{
			ModelBase<bool> modelBase = new ModelBase<bool>(ApiControllerName);
			var parameters = new Dictionary<string, object>();
			parameters.Add("password", password);

			// The password goes as a named parameter, and the body is null.
			return await modelBase.PostAsync(null, parameters);
		}
	}
}
