namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class SolicitudesModel
	{
		const string ApiControllerName = "SolicitudesApi";

		/// <summary>
		/// The request waiting for this provider's answer.
		/// </summary>
		public async Task<RootObject<Solicitud>> GetAsync()
		{
			ModelBase<Solicitud> modelBase = new ModelBase<Solicitud>(ApiControllerName);
			return await modelBase.GetAsync(new Dictionary<string, object>());
		}

		/// <summary>
		/// Answers a request: estatus 185 accepts it, 186 rejects it.
		/// </summary>
		public async Task<RootObject<int>> PostAsync(long idServicio, int estatus)
		{
			ModelBase<int> modelBase = new ModelBase<int>(ApiControllerName);
			var parameters = new Dictionary<string, object>
			{
				{ "idServicio", idServicio },
				{ "estatus", estatus }
			};
			return await modelBase.PostAsync(null, parameters);
		}
	}
}
