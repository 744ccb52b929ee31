namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class ArchivosModel
	{
		/// <summary>
		/// Files are requested from the chat controller, not from one named for files.
		/// </summary>
		const string ApiControllerName = "ChatApi";

		/// <summary>
		/// Obtiene los archivos del servicio
		/// </summary>
		/// <returns>The by identifier from service.</returns>
		/// <param name="idServicio">Identifier.</param>
		public async Task<RootObject<List<Archivo>>> GetByIdAsync(long idServicio)
		{
			// The result is a list of files for one service.
			ModelBase<List<Archivo>> modelBase = new ModelBase<List<Archivo>>(ApiControllerName);

			var parameters = new Dictionary<string, object>
			{
				{ "idServicio", idServicio }
			};
			return await modelBase.GetAsync(parameters);

		}
	}
}
