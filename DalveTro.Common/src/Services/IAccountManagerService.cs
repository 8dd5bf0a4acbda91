using System.Threading.Tasks;

namespace DalveTro.Common.Services
{
    /// <summary>
    /// Service to manage DalveTro accounts.
    /// </summary>
    public interface IAccountManagerService
    {
        /// <summary>
        /// Gets a value which determines whether an account already exists. That is, there
        /// is a PIN and DEV stream token stored in the settings C# file.
        /// </summary>
        bool AccountExists { get; }

        /// <summary>
        /// Gets a value for the authentication token that can be added to httpclients.
        /// </summary>
        string AuthenticationToken { get; }

        /// <summary>
        /// Generates an activation code that can be typed into any other device to pair it to this account.
        /// </summary>
        /// <returns>The generated activation code.</returns>
        Task<string> GeneratePairingCode();

        /// <summary>
        /// Creates a new account and assigns a device to it.
        /// </summary>
        /// <returns></returns>
        Task<bool> CreateNewAccount();

        /// <summary>
        /// Pairs the device with an existing account.
        /// </summary>
        /// <param name="pairingCode">The pairing code.</param>
        /// <returns></returns>
        Task<bool> PairWithExistingAccount(string pairingCode);

        /// <summary>
        /// Unpairs from an account.
        /// </summary>
        /// <returns></returns>
        Task<bool> UnpairFromAccount();

        /// <summary>
        /// Sends the SMS install link.
        /// </summary>
        /// <param name="phoneNumber">The phone number.</param>
        /// <returns></returns>
        Task<bool> SendSmsInstallLink(string phoneNumber);
    }
}
