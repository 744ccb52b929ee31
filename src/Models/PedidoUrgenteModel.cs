/*
 * Sends one on/off flag to PedidoUrgenteApi by POST and returns the long that comes back inside
 * RootObject.
 */
using VelvoTec.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelvoTec.Models
{
    public class PedidoUrgenteModel
    {
        private const string ApiControllerName = "PedidoUrgenteApi";

        public async Task<RootObject<long>> PostAsync(
            bool habilitar)
        {
            var model = new ModelBase<long>(ApiControllerName, 256000L);
            // The first argument is null, so the flag travels only in the parameter dictionary.
            return await model.PostAsync(null, new Dictionary<string, object>{
                {"habilitar",habilitar }
            });
        }
    }
}
