/*
 * Code-behind for the comments page, which binds the given view model, shows the navigation bar,
 * forwards each change to the comment entry's text to the view model's command, and clears any
 * list selection.
 */
using BridaRa.ViewModels;
using BridaRa.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentsPage : ContentPage
    {
        CommentsPageViewModel ViewModel => BindingContext as CommentsPageViewModel;

        public CommentsPage(CommentsPageViewModel vm)
        {
            this.WireViewModel(vm);

            NavigationPage.SetHasNavigationBar(this, true);

            InitializeComponent();
            // The named controls only exist after InitializeComponent, so the handlers must be
            // attached after it.
            CommentsList.ItemSelected += commentSelected;
            EntryCommentText.TextChanged += EntryCommentText_TextChanged;
        }

        private void EntryCommentText_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.CommentTextChanged.Execute(null);
        }

        void commentSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises ItemSelected again with a null item, and this handler
            // just clears it once more.
            CommentsList.SelectedItem = null; // comment isnt selectable
        }
    }
}
