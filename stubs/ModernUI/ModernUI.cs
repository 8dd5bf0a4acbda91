// Plain stand-in for ModernUI for WPF: a window, a frame that shows the page at its Source and opens the page's
// links, and the two presentation helpers that the setup UI uses.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Navigation;

[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]

namespace FirstFloor.ModernUI.Presentation
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// This stub adds nothing to Window, whereas ModernUI's ModernWindow brings its own styled
    /// template with menu links and a content frame.
    /// </summary>
    public class ModernWindow : Window
    {
    }

    /// <summary>Shows the XAML page that Source names; a link in the page opens in the program the system has for it.</summary>
    public class ModernFrame : ContentControl
    {
        public ModernFrame()
        {
            // Every link goes to the system here, whereas ModernUI opens only external links this
            // way and navigates the frame to the others.
            AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler((s, e) =>
            {
                Process.Start(e.Uri.AbsoluteUri);
                e.Handled = true;
            }));
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(ModernFrame), new PropertyMetadata(null, OnSourceChanged));

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uri = e.NewValue as Uri;
            ((ModernFrame)d).Content = uri == null ? null : Application.LoadComponent(uri);
        }
    }
}
