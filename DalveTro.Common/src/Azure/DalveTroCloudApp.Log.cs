/*
 * Sends user action records to the service's logging endpoint, either one at a time through Action
 * or many in one round trip through Actions. Actions wraps each record as a POST to api/v1/log
 * inside a single batch request. It returns the service's batch response, or null after logging an
 * exception.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DalveTro.Common.Util;

#endregion

namespace DalveTro.Common.Azure
{
    public static partial class DalveTroCloudApp
    {
        public static class Log
        {
            /// <summary>
            ///     Logs the specified action
            /// </summary>
            /// <param name="action"></param>
            /// <returns></returns>
            public static async Task<bool> Action(LogUserActionRequest action)
            {
                try
                {
                    await DalveTroMobileClient.InvokeApiAsync<LogUserActionRequest>(action, Properties.Settings.Default.AuthToken);
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("Log.Action encountered an exception", ex);
                    return false;
                }
                return true;
            }

            /// <summary>
            ///     Logs the specified actions
            /// </summary>
            /// <param name="userActions"></param>
            /// <returns></returns>
            public static async Task<BatchResponse> Actions(List<LogUserActionRequest> userActions)
            {
                // Each action is serialized to JSON separately as the body of its own batch item.
                // An empty list still produces and sends a batch with no items. A null list throws
                // inside Select before the try block, so the exception faults the returned task
                // instead of being logged.
                var request = new BatchRequest();
                request.Requests.AddRange(userActions.Select(action => new BatchRequestItem
                {
                    Body = JsonConvert.SerializeObject(action),
                    RelativeUrl = "api/v1/log",
                    Method = "Post"
                }));

                try
                {
                    var response = await DalveTroMobileClient.InvokeApiAsync<BatchRequest, BatchResponse>(request, Properties.Settings.Default.AuthToken);
                    return response;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("Log.Action encountered an exception", ex);
                }
                return null;
            }
        }
    }
}
