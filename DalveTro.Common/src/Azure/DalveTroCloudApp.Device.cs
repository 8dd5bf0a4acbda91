/*
 * Handles this device's link to the cloud account and keeps its identity in the application
 * settings. RegisterDevice trades a pairing code for an auth token and a notification tag and
 * saves them, and every other call here sends that saved AuthToken, so registration has to come
 * first. RenameDevice writes the new name to settings only after the service accepts it.
 * UnpairDevice instead clears the local token before it contacts the service. Failures are logged
 * and reported as false, null or an empty string rather than thrown.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalveTro.Common.Util;

#endregion

namespace DalveTro.Common.Azure
{
    public static partial class DalveTroCloudApp
    {
        public static class Device
        {
            # region Api Calls
            /// <summary>
            ///     Registers the device and obtain the auth token
            /// </summary>
            /// <param name="pairingCode"></param>
            /// <returns></returns>
            public static async Task<bool> RegisterDevice(string pairingCode)
            {
                // Device id, name and type come from saved settings, and the current user's login
                // is read fresh for each registration.
                var register = new RegisterDeviceRequest
                {
                    ActivationCode = pairingCode,
                    DeviceId = Properties.Settings.Default.DeviceId,
                    DeviceName = Properties.Settings.Default.DeviceName,
                    DeviceType = Properties.Settings.Default.DeviceType,
                    DeviceLogin = SystemUtils.GetLogin(),
                };

                try
                {
                    var response = await DalveTroMobileClient.InvokeApiAsync<RegisterDeviceRequest, RegisterDeviceResponse>(register);
                    // Settings change only when a non-empty token comes back; otherwise the
                    // earlier token and tag stay in place. The method returns true in both cases
                    // and false only when the call throws.
                    if (response != null && !String.IsNullOrEmpty(response.Token))
                    {
                        Properties.Settings.Default.AuthToken = response.Token;
                        Properties.Settings.Default.NotificationTag = response.NotificationTag;
                        Properties.Settings.Default.DeviceLogin = SystemUtils.GetLogin(); //this is our device name so lets update it to the current user..
                        // Save persists the new token and tag, so later calls and later sessions
                        // can authenticate without pairing again.
                        Properties.Settings.Default.Save();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("RegisterDevice encountered an exception", ex);
                    return false;
                }
            }

            /// <summary>
            ///     Gets all registered devices
            /// </summary>
            /// <returns></returns>
            public static async Task<List<RegisteredDevice>> GetRegisteredDevices()
            {
                // Without a token no request is made and null is returned, the same value an
                // exception produces.
                if (String.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
                {
                    TraceLogger.Write("GetRegisteredDevices: no auth token", false);
                    return null;
                }

                try
                {
                    var response = await DalveTroMobileClient.InvokeApiAsync<GetRegisteredDevicesRequest, GetRegisteredDevicesResponse>(Properties.Settings.Default.AuthToken);
                    return response.Results;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("GetRegisteredDevices encountered an exception", ex);
                }
                return null;
            }

            /// <summary>
            ///     Renames current device
            /// </summary>
            /// <param name="newDeviceName"></param>
            /// <returns></returns>
            public static async Task<bool> RenameDevice(string newDeviceName)
            {
                var request = new UpdateDeviceNameRequest
                {
                    DeviceId = Properties.Settings.Default.DeviceId,
                    DeviceName = newDeviceName,
                    DeviceType = Properties.Settings.Default.DeviceType,
                    DeviceLogin = SystemUtils.GetLogin()
                };

                try
                {
                    await DalveTroMobileClient.InvokeApiAsync<UpdateDeviceNameRequest>(request, Properties.Settings.Default.AuthToken);

                    // The local name and login are updated only after the service call returns
                    // without throwing, so a failed rename leaves settings unchanged.
                    Properties.Settings.Default.DeviceName = newDeviceName;
                    Properties.Settings.Default.DeviceLogin = SystemUtils.GetLogin();
                    Properties.Settings.Default.Save();
                    return true;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("RenameDevice encountered an exception", ex);
                    return false;
                }
            }

            public static async Task<bool> UnpairDevice()
            {
                // The token is copied before the settings are cleared, so the unpair request can
                // still authenticate with it.
                var authToken = Properties.Settings.Default.AuthToken;

                //immediately clear auth token so we cannot be circumvented.
                Properties.Settings.Default.AuthToken = String.Empty;
                Properties.Settings.Default.NotificationTag = String.Empty;
                // Settings are saved before the network call. If that call then fails, the method
                // returns false, but the device is already unpaired locally and must register
                // again to regain a token.
                Properties.Settings.Default.Save();

                try
                {
                    var unpair = new UnpairDeviceRequest
                    {
                        DeviceId = Properties.Settings.Default.DeviceId
                    };
                    await DalveTroMobileClient.InvokeApiAsync<UnpairDeviceRequest>(unpair, authToken);
                    return true;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("UnpairDevice encountered an exception", ex);
                    return false;
                }
            }

            public static async Task<bool> SendSms(string phoneNumber)
            {
                var request = new SendSmsRequest
                {
                    PhoneNumber = phoneNumber
                };

                try
                {
                    await DalveTroMobileClient.InvokeApiAsync<SendSmsRequest>(request, Properties.Settings.Default.AuthToken);
                    return true;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("SendSms encountered an exception", ex);
                    return false;
                }
            }

            public static async Task<string> GenerateCode()
            {
                try
                {
                    // Unlike Account.CreateNewAccount, which requests a code with no token, this
                    // request sends the saved AuthToken. Any failure, including a null response,
                    // ends in the empty string.
                    var response = await DalveTroMobileClient.InvokeApiAsync<GetCodeRequest, GetCodeResponse>(Properties.Settings.Default.AuthToken);
                    return response.Code;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("GenerateCode encountered an exception", ex);
                }
                return string.Empty;
            }

            #endregion
        }
    }
}
