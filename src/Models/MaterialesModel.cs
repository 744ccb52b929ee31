/*
 * Lists, saves and deletes the materials of a service's quote against one controller; saving posts
 * the whole material as JSON, the others pass only an id in the query string.
 */
namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class MaterialesModel
	{
		const string ApiControllerName = "MaterialesApi";

		public async Task<RootObject<List<Materiales>>> GetAsync(long idServicio)
		{
			ModelBase<List<Materiales>> modelBase = new ModelBase<List<Materiales>>(ApiControllerName);
			var parameters = new Dictionary<string, object>
			{
				{ "idServicio", idServicio }
			};
			return await modelBase.GetAsync(parameters);
		}

		/// <summary>
		/// Adds the material when its IdServicioMaterial is 0, else saves the changes.
		/// </summary>
		public async Task<RootObject<long>> PostAsync(Materiales material)
		{
			ModelBase<long> modelBase = new ModelBase<long>(ApiControllerName);
			// Only the stored fields reach the body; the JsonIgnore display texts are skipped.
			return await modelBase.PostAsync(material, new Dictionary<string, object>());
		}

		public async Task<RootObject<bool>> DeleteAsync(long idServicioMaterial)
		{
			ModelBase<bool> modelBase = new ModelBase<bool>(ApiControllerName);
			var parameters = new Dictionary<string, object>
			{
				{ "idServicioMaterial", idServicioMaterial }
			};
			// Deletes by the row's id alone; the service is not named.
			return await modelBase.DeleteAsync(parameters);
		}
	}
}
