#region

using System.Threading.Tasks;

#endregion

namespace DalveTro.Common.Azure
{
    public static partial class DalveTroCloudApp
    {
        public static class Account
        {
            /// <summary>
            ///     Registers the device and obtains the auth token key used to communicate with the cloud service
            /// </summary>
            /// <returns></returns>
            public static async Task<bool> CreateNewAccount()
            {
                // The code is requested without an auth token, since none exists yet; a null
                // response ends here with false and no register call.
                var code = await DalveTroMobileClient.InvokeApiAsync<GetCodeRequest, GetCodeResponse>();
                if (code != null)
                    return await Device.RegisterDevice(code.Code);
                return false;
            }
        }
    }
}
