using NortaRix.Lib.WPF.Toolkits;

namespace NortaRix.Lib.WPF.Example
{
    public partial class HomePage : BasePage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        protected override void OnFirstLoaded()
        {
            // HostFrame hands the page the query of its PageSource.
            Greeting.Text = "Hello, " + PageAttach.GetRequestsProperty(this)["name"];
        }
    }
}
