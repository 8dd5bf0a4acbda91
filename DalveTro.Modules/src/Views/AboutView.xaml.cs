using System.Diagnostics;
using System.Windows;
using CommonResources = DalveTro.Common.Properties.Resources;
using Resources = DalveTro.Resources.Properties.Resources;


namespace DalveTro.Modules.Views
{
	/// <summary>
	/// Interaction logic for AboutView.xaml
	/// </summary>
	public partial class AboutView
	{
		public AboutView()
		{
			InitializeComponent();
		}

		private void TermsOfUse_OnClick(object sender, RoutedEventArgs eventArgs)
		{
			// UriBuilder turns the resource link into an absolute URI, assuming http if it has no
			// scheme. Process.Start opens it in the default handler.
			Process.Start(new System.UriBuilder(DalveTro.Resources.Properties.Resources.TermsOfUseLink).Uri.ToString());
		}

		private void PrivacyLink_OnClick(object sender, RoutedEventArgs eventArgs)
		{
			Process.Start(new System.UriBuilder(DalveTro.Resources.Properties.Resources.PrivacyLink).Uri.ToString());
		}

		private void Feedback_OnClick(object sender, RoutedEventArgs routedEventArgs)
		{
			// Opens the default mail client with the shared mailto format; the error lines of its body stay empty.
			Process.Start(string.Format(CommonResources.MailtoFormat, DalveTro.Resources.Properties.Resources.FeedbackLink, DalveTro.Resources.Properties.Resources.FeedbackSubjectNeutral, string.Empty, string.Empty));
		}
	}
}
