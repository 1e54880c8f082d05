/*
 * Wraps one main window and keeps two lookup tables, for pages and for their view models, keyed by
 * string. AddView stores a page in both tables and registers it with the main window's view model,
 * which performs the navigation. The Show, ShowDialog, Close and Hide methods forward to the
 * current main window. Initialize swaps in a new window and view model but does not clear the
 * tables.
 */
namespace BelviLix.AutoDesign.ServiceApp.Services
{
	using System.Windows.Controls;
	using IAppServices = BelviLix.AutoDesign.Common.Interfaces.Services.IAppServices;
	using IViewService = Interfaces.Services.IViewService;
	using MainWindowView = Views.MainWindowView;
	using MainWindowViewModel = ViewModels.MainWindowViewModel;

	internal class ViewService : IViewService
	{
		#region --- Properties (Internal) ---

		private IAppServices Services
		{
			get;
		}

		/// <inheritdoc/>
		public object MainView
		{
			get { return this.MainWindowView; }
		}

		internal MainWindowView MainWindowView { get; private set; }

		internal MainWindowViewModel MainWindowViewModel { get; private set; }

		private Dictionary<string, Page> ViewDictionary { get; set; }
		private Dictionary<string, object> ViewModelDictionary { get; set; }

		#endregion --- Properties (Internal) ---

		#region --- Constructor(s) ---

		public ViewService(IAppServices services, MainWindowView mainView)
		{
			this.Services = services;
			this.ViewDictionary = new Dictionary<string, Page>();
			this.ViewModelDictionary = new Dictionary<string, object>();

			this.MainWindowView = mainView;
			this.MainWindowViewModel = this.MainWindowView.ViewModel;
		}

		#endregion --- Constructor(s) ---

		#region --- Methods ---

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize()
		{
			// This replaces the window passed to the constructor. Pages added before this call
			// stay in the local tables but are not registered with the new view model, so HasView
			// and GetView can then disagree.
			this.MainWindowView = new MainWindowView(this.Services);
			this.MainWindowViewModel = this.MainWindowView.ViewModel;
		}

		/// <summary>
		/// Looks up the view with the given key in the main window view model.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>True if the main window view model holds a view with the key.</returns>
		public bool HasView(string key)
		{
			// Unlike GetView, this asks the main window's view model and not the local table.
			return this.MainWindowViewModel.GetView(key) != null;
		}

		/// <inheritdoc/>
		public void AddView(string key, Page view)
		{
			this.AddView(key, view, null);
		}

		/// <inheritdoc/>
		public void AddView(string key, Page view, object viewModel)
		{
			// Indexer assignment overwrites an existing key instead of throwing on duplicates.
			this.ViewDictionary[key] = view;
			// When no view model is given, the page's DataContext at the time of adding is stored
			// in its place.
			this.ViewModelDictionary[key] = viewModel ?? view.DataContext;
			this.MainWindowViewModel.SetOrAddView(key, view);
		}

		/// <inheritdoc/>
		public Page GetView(string key)
		{
			return this.ViewDictionary.TryGetValue(key, out Page view) ? view : null;
		}

		/// <inheritdoc/>
		public object GetViewModel(string key)
		{
			return this.ViewModelDictionary.TryGetValue(key, out object vm) ? vm : null;
		}

		/// <inheritdoc/>
		public T GetViewModel<T>(string key)
		{
			object vm = this.GetViewModel(key);
			// A missing key or null entry gives default(T). A stored object of another type makes
			// the cast throw.
			return vm != null ? (T)vm : default(T);
		}

		/// <inheritdoc/>
		public void NavigateToView(string key)
		{
			this.MainWindowViewModel.Navigate(key, false, false);
		}

		/// <inheritdoc/>
		public void Show(string key)
		{
			// Navigating first makes the window open on the requested page.
			this.NavigateToView(key);
			this.MainWindowView.Show();
		}

		/// <inheritdoc/>
		public void Show()
		{
			this.MainWindowView.Show();
		}

		/// <inheritdoc/>
		public void ShowDialog(string key)
		{
			this.NavigateToView(key);
			this.MainWindowView.ShowDialog();
		}

		/// <inheritdoc/>
		public void ShowDialog()
		{
			this.MainWindowView.ShowDialog();
		}

		/// <inheritdoc/>
		public void Close()
		{
			this.MainWindowView.Close();
		}

		/// <inheritdoc/>
		public void Hide()
		{
			this.MainWindowView.Hide();
		}

		#endregion --- Methods ---
	}
}
