/*
 * Backs a device pairing settings page: it requests a pairing code, opens a mail message with an
 * install link, and sends an install link by SMS. The SMS command is enabled only while the phone
 * number built from the country code and number fields passes IsValidPhoneNumber. When the number
 * changes, PhoneNumberChangedCommand queues a re-check of that state on the UI dispatcher.
 * AccountManagerService is filled by Unity property injection after construction, and the code and
 * SMS commands call it when they run.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Unity;
using DalveTro.Common.Services;
using DalveTro.Common.Util;
using DalveTro.Resources.Properties;
using Microsoft.Practices.Prism.Mvvm;

namespace DalveTro.Modules.ViewModels
{
 public class PairDeviceSettingsViewModel : BindableBase, ISettingsPage
 {
  private bool _codeGenerated;
  private string _pairingCode;
  private bool _installationMessageSent;

  private string _smsCountryCode;
  private string _smsPhoneNumber;

  [Dependency]
  public IAccountManagerService AccountManagerService { get; set; }

  public DelegateCommand GenerateCodeCommand { get; private set; }

  public DelegateCommand SendInstallLinkCommand { get; private set; }

  public DelegateCommand SendSmsCommand { get; private set; }

  public DelegateCommand PhoneNumberChangedCommand { get; private set; }

  public bool CodeGenerated
  {
   get { return _codeGenerated; }
   set { SetProperty(ref _codeGenerated, value); }
  }

  public bool InstallationMessageSent
  {
   get { return _installationMessageSent; }
   set { SetProperty(ref _installationMessageSent, value); }
  }

  public string SmsPhoneNumber
  {
   get { return _smsPhoneNumber; }
   set { SetProperty(ref _smsPhoneNumber, value); }
  }

  public string SmsCountryCode
  {
   get { return _smsCountryCode; }
   set { SetProperty(ref _smsCountryCode, value); }
  }

  public string PairingCode
  {
   get { return _pairingCode; }
   set { SetProperty(ref _pairingCode, value); }
  }

  public string DisplayName { get { return DalveTro.Resources.Properties.Resources.PairDeviceSettingsTitle; } }

  public PairDeviceSettingsViewModel()
  {
   GenerateCodeCommand = new DelegateCommand(GenerateCodeCommand_OnExecuted);
   SendInstallLinkCommand = new DelegateCommand(SendInstallLinkCommand_OnExecuted);
   // The second delegate gates execution: bound controls stay disabled while it returns false.
   SendSmsCommand = new DelegateCommand(SendSmsCommand_OnExecuted, SendSmsCommand_CanExecute);
   PhoneNumberChangedCommand = new DelegateCommand(PhoneNumberChangedCommand_OnExecuted);
  }

  private void PhoneNumberChangedCommand_OnExecuted()
  {
   UpdateCommandStates();
  }

  private bool SendSmsCommand_CanExecute()
  {
   return IsValidPhoneNumber();
  }

  private async void SendSmsCommand_OnExecuted()
  {
   // The sent state shows only when the service sent the message.
   InstallationMessageSent = await AccountManagerService.SendSmsInstallLink(ConstructPhoneNumber());
  }

  private static void SendInstallLinkCommand_OnExecuted()
  {
   MailToHelper.SendPlainMailMessage(string.Empty, DalveTro.Resources.Properties.Resources.InstallLinkSubject, DalveTro.Resources.Properties.Resources.InstallLinkBody);
  }

  private async void GenerateCodeCommand_OnExecuted()
  {
   // GeneratePairingCode answers an empty code when it fails, and CodeGenerated stays false in that
   // case.
   PairingCode = await AccountManagerService.GeneratePairingCode();
   CodeGenerated = !string.IsNullOrEmpty(PairingCode);
  }

  private void UpdateCommandStates()
  {
   // Queued on the application dispatcher, so the enabled state of the SMS command is re-evaluated
   // on the UI thread.
   Application.Current.Dispatcher.BeginInvoke(new Action(SendSmsCommand.RaiseCanExecuteChanged));
  }

  private bool IsValidPhoneNumber()
  {
   var number = ConstructPhoneNumber();
   // The built number always begins with "+", so this needs at least two letters or digits after
   // it.
   return number != null && number.Length > 2;
  }

  private string ConstructPhoneNumber()
  {
   // An empty country code falls back to the resource hint text, which then goes through the same
   // filtering as typed input.
   string countryCode = string.IsNullOrEmpty(SmsCountryCode)
    ? DalveTro.Resources.Properties.Resources.CountryCodeFormatHint
    : SmsCountryCode;

   var inputNumber = countryCode + SmsPhoneNumber;

   var builder = new StringBuilder("+", 12);
   // Only letters and digits are kept. For example, country code "+1" and number "(555) 123" give
   // "+1555123". The 12 passed to the builder is only its starting capacity, not a length limit.
   foreach (var c in inputNumber.Where(c => char.IsDigit(c) || char.IsLetter(c)))
   {
    builder.Append(c);
   }

   return builder.ToString();
  }
 }
}
