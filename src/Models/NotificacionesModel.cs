/*
 * Lists notifications page by page and deletes one by id through the NotificacionesApi controller.
 * Each call builds a new ModelBase for that controller, passes it a parameter dictionary and
 * returns its RootObject unchanged.
 */
using VelvoTec.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelvoTec.Models
{
    internal class NotificacionesModel
    {
        private const string ApiControllerName = "NotificacionesApi";

        /// <summary>
        /// The defaults ask for page 0 with ten items. Neither value is range-checked before it is
        /// passed on.
        /// </summary>
        public async Task<RootObject<List<Entities.Notificaciones>>> GetListAsync(int page = 0, int pageSize = 10)
        {
            var model = new ModelBase<List<Entities.Notificaciones>>(ApiControllerName, 256000L);
            var parameters = new Dictionary<string, object>
            {
                {"page", page },
                {"pageSize", pageSize }
            };
            return await model.GetAsync(parameters);
        }

        public async Task<RootObject<bool>> DeleteAsync(long idNotificacion)
        {
            var model = new ModelBase<bool>(ApiControllerName, 256000L);
            var parameters = new Dictionary<string, object>();
            // The id is the only parameter, so the request carries nothing else.
            parameters.Add("idNotificacion", idNotificacion);
            return await model.DeleteAsync(parameters);
        }
    }
}
