// Stand-in for Syncfusion.SfPullToRefresh.XForms (not served here): DevicesPage.xaml declares this
// assembly's xmlns but uses none of its types, so the assembly exists and holds none.
