namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class CotizacionModel
	{
		const string ApiControllerName = "CotizacionApi";

		/// <summary>
		/// Sends the service's quote, its tariff and materials, to the client.
		/// </summary>
		public async Task<RootObject<bool>> PostAsync(long idServicio)
		{
			ModelBase<bool> modelBase = new ModelBase<bool>(ApiControllerName);
			var parameters = new Dictionary<string, object>
			{
				{ "idServicio", idServicio }
			};
			return await modelBase.PostAsync(null, parameters);
		}
	}
}
