#pragma warning disable RECS0108 // Warns about static fields in generic types
namespace BridaRa.Views 
{
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    public partial class DeviceSummaryPage : ContentPage
    {
        
        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ListView summaryList;
        
        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Button ReloadBtn;
        
        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::BridaRa.Views.DeviceSummaryPage));
            this.summaryList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "summaryList");
            this.ReloadBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "ReloadBtn");
        }
    }
}
#pragma warning restore RECS0108 // Warns about static fields in generic types
