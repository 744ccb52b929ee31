namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class AlertasModel
	{
		const string ApiControllerName = "AlertasApi";

		/// <summary>
		/// Inserta una alerta en el servicio
		/// </summary>
		/// <returns>The by identifier from service.</returns>
		/// <param name="idServicio">Identifier.</param>
		public async Task<RootObject<int>> PostAsync(long idServicio)
		{
			ModelBase<int> modelBase = new ModelBase<int>(ApiControllerName);

			var parameters = new Dictionary<string, object>
			{
				{ "idServicio", idServicio }
			};
			// The service id travels only as a parameter, so there is no body to send.
			return await modelBase.PostAsync(null, parameters);

		}
	}
}
