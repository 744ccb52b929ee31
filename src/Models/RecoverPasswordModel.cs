/*
 * Posts an email address to RecoverPasswordApi and returns the bool result inside RootObject.
 */
using VelvoTec.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelvoTec.Models
{
    internal class RecoverPasswordModel
    {
        private const string ApiControllerName = "RecoverPasswordApi";

        public async Task<RootObject<bool>> PostAsync(string correo)
        {
            var model = new ModelBase<bool>(ApiControllerName, 256000L);
            var parameters = new Dictionary<string, object>();
            parameters.Add("correo", correo);
            // The address is not checked here, so a null or empty value is passed on as given. The
            // first argument is null.
            return await model.PostAsync(null, parameters);
        }
    }
}
