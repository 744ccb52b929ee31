/*
 * Wraps the inventory calls: listing warehouses, searching a warehouse's products, fetching one
 * product, and adding a product to a service's quote; each call builds its own ModelBase for the
 * controller it needs.
 */
namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;

	public class InventarioProductoModel
	{
		const string ApiControllerName = "InventarioProductoApi";
		const string AlmacenesControllerName = "AlmacenesApi";

		/// <summary>
		/// The warehouses.
		/// </summary>
		public async Task<RootObject<List<Almacen>>> GetAsync()
		{
			// Warehouses come from their own controller, with no query parameters.
			ModelBase<List<Almacen>> modelBase = new ModelBase<List<Almacen>>(AlmacenesControllerName);
			return await modelBase.GetAsync(new Dictionary<string, object>());
		}

		/// <summary>
		/// The products of a warehouse that match the search.
		/// </summary>
		public async Task<RootObject<List<ProductoInventario>>> GetAsync(long idAlmacen, string busqueda)
		{
			// The response buffer is capped at 256000 bytes; a larger answer fails and comes back
			// with Error set.
			ModelBase<List<ProductoInventario>> modelBase = new ModelBase<List<ProductoInventario>>(ApiControllerName, 256000L);
			var parameters = new Dictionary<string, object>
			{
				{ "idAlmacen", idAlmacen },
				{ "busqueda", busqueda }
			};
			return await modelBase.GetAsync(parameters);
		}

		public async Task<RootObject<ProductoInventario>> GetAsync(long idProductoInventario)
		{
			ModelBase<ProductoInventario> modelBase = new ModelBase<ProductoInventario>(ApiControllerName);
			var parameters = new Dictionary<string, object>
			{
				{ "idProductoInventario", idProductoInventario }
			};
			return await modelBase.GetAsync(parameters);
		}

		/// <summary>
		/// Adds a quantity of the product to the service's quote as a material.
		/// </summary>
		public async Task<RootObject<long>> PostAsync(long idProductoInventario, long idServicio, decimal cantidad)
		{
			// No body is sent; product, service and quantity travel in the query string, the
			// quantity written with a dot as decimal separator.
			ModelBase<long> modelBase = new ModelBase<long>(ApiControllerName);
			var parameters = new Dictionary<string, object>
			{
				{ "idProductoInventario", idProductoInventario },
				{ "idServicio", idServicio },
				{ "cantidad", cantidad }
			};
			return await modelBase.PostAsync(null, parameters);
		}
	}
}
