/*
 * Reads the provider's services, as a list or one by id, and posts a service to finish it; each
 * call caps the response buffer at 256000 bytes, and a bigger answer comes back with Error set.
 */
namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class ServiciosModel
	{
		const string ApiControllerName = "ServiciosApi";

		/// <summary>
		/// The provider's upcoming services, or the finished ones.
		/// </summary>
		public async Task<RootObject<List<Servicio>>> GetAsync(bool finalizados)
		{
			ModelBase<List<Servicio>> modelBase = new ModelBase<List<Servicio>>(ApiControllerName, 256000L);
			var parameters = new Dictionary<string, object>
			{
				{ "finalizados", finalizados }
			};
			return await modelBase.GetAsync(parameters);
		}

		public async Task<RootObject<Servicio>> GetByIdAsync(long idServicio)
		{
			ModelBase<Servicio> modelBase = new ModelBase<Servicio>(ApiControllerName, 256000L);
			var parameters = new Dictionary<string, object>
			{
				{ "idServicio", idServicio }
			};
			return await modelBase.GetAsync(parameters);
		}

		/// <summary>
		/// Finishes the service with its final photo and comments.
		/// </summary>
		public async Task<RootObject<bool>> PostAsync(Servicio servicio)
		{
			ModelBase<bool> modelBase = new ModelBase<bool>(ApiControllerName, 256000L);
			// The whole Servicio goes as JSON, its photo bytes as base64 text.
			return await modelBase.PostAsync(servicio, new Dictionary<string, object>());
		}
	}
}
