/*
 * Fetches the tariff of one service by its id through the TarifasApi controller, as a RootObject
 * with Error set on failure.
 */
namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class TarifasModel
	{
		const string ApiControllerName = "TarifasApi";

		public async Task<RootObject<Tarifas>> GetAsync(long idServicio)
		{
			ModelBase<Tarifas> modelBase = new ModelBase<Tarifas>(ApiControllerName);
			var parameters = new Dictionary<string, object>
			{
				{ "idServicio", idServicio }
			};
			return await modelBase.GetAsync(parameters);
		}
	}
}
