/*
 * Posts a visit booking for a service to the AgendarVisitaApi controller through ModelBase<long>.
 */
namespace VelvoTec.Models
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;
	public class AgendarVisitaModel
	{
		const string ApiControllerName = "AgendarVisitaApi";    

		public async Task<RootObject<long>> PostAsync(long idServicio, DateTime fecha, TimeSpan hora)
		{
			ModelBase<long> modelBase = new ModelBase<long>(ApiControllerName);
			var parameters = new Dictionary<string, object>();
			// The date, time and service id go in the body as an anonymous object, and the
			// parameter dictionary stays empty.
			var data = new
			{
				fecha,
				hora,
				idServicio
			};

			return await modelBase.PostAsync(data, parameters);
		}
	}
}
