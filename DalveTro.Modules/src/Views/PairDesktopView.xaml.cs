/*
 * Code-behind for the pairing screen: a pairing-code box limited to digits that enables PairButton
 * and pairs on Return once full, and a phone number assembled from the country-code and number
 * boxes that gates SendSmsButton and is sent through SendSms.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
    public partial class PairDesktopView : UserControl
    {
        private readonly PairDeviceViewModel _viewModel;

        public PairDesktopView(PairDeviceViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
        }

        private void CodeTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only one-character digit input passes; longer compositions are dropped even if every
            // character is a digit.
            if (e.Text.Length == 1 && char.IsDigit(e.Text[0]))
            {
                e.Handled = false;
                return;
            }

            e.Handled = true;
        }

        private void CodeTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is swallowed here; other keys pass on to the text-input filter.
            e.Handled = e.Key == Key.Space;

            var textbox = sender as TextBox;
            // Return pairs only when the code is at full length, the same condition that enables
            // PairButton.
            if (textbox != null && textbox.MaxLength == textbox.Text.Length
                && e.Key == Key.Return) { _viewModel.PairWithExistingAccountCommand.Execute(CodeTextBox.Text); }
        }

        private void CodeTextBox_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox != null && textbox.MaxLength == textbox.Text.Length)
            {
                PairButton.IsEnabled = true;
            }
            else
            {
                PairButton.IsEnabled = false;
            }
        }

        private void PhoneNumber_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The null check covers the handler running before SendSmsButton exists.
            if (SendSmsButton != null) { SendSmsButton.IsEnabled = IsValidPhoneNumber(); }
        }

        private string ConstructPhoneNumber()
        {
            if (CountryCode == null || PhoneNumber == null) { return null; }
            // An empty country-code box falls back to its hint text; e.g. hint "1" and number
            // "555-0100" give "+15550100", since separators are dropped.
            var hintText = string.IsNullOrEmpty(CountryCode.Text) ? CountryCode.HintText : CountryCode.Text;
            var phoneNumber = $"{hintText}{PhoneNumber.Text}";
            var sb = new StringBuilder("+", 12);
            foreach (var character in phoneNumber.Where(t => char.IsDigit(t) || char.IsLetter(t))) { sb.Append(character); }

            return sb.ToString();
        }

        private bool IsValidPhoneNumber()
        {
            var phoneNumber = ConstructPhoneNumber();
            // Requires "+" plus at least two kept characters.
            return phoneNumber != null && phoneNumber.Length > 2;
        }

        private async void SendButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            await _viewModel.SendSms.Execute(ConstructPhoneNumber());
        }
    }
}
