/*
 * Gets rating data from the CalificarClienteApi controller and posts a rating to it, and each call
 * builds its own ModelBase.
 */
namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;
	public class CalificacionesModel
	{
		const string ApiControllerName = "CalificarClienteApi";

		public async Task<RootObject<CalificacionData>> GetAsync()
		{
			ModelBase<CalificacionData> modelBase = new ModelBase<CalificacionData>(ApiControllerName);
			return await modelBase.GetAsync(new Dictionary<string, object>());
		}

		public async Task<RootObject<bool>> PostAsync(Calificacion calificacion)
		{
			ModelBase<bool> modelBase = new ModelBase<bool>(ApiControllerName);
			// The rating goes as the body, with null parameters rather than the empty dictionary
			// GetAsync passes.
			return await modelBase.PostAsync(calificacion, null);
		}
	}
}
