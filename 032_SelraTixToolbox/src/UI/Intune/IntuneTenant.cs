/*
 * A view model for one Intune tenant account builds its MSAL authentication provider from
 * per-account settings, with app-wide defaults filling any gaps, and keeps the saved account list
 * in step with sign-in and sign-out. After a successful sign-in, one hook copies the account's
 * identity into its settings, adds them to the saved list if they are absent and saves. Another
 * hook loads app categories and groups from Microsoft Graph at the same time, then passes the
 * groups to the app template's group assignments. Signing out removes the account from the list
 * and saves again. App state-change messages refresh whether the delete command can run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Intune.Config;
using SelraTix.Logging;
using SelraTix.Toolbox.Config;
using SelraTix.Toolbox.UI.Tenants;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Navigation;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Identity.Client;
using System.Linq;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.Intune
{
	[ObservableRecipient]
	internal partial class IntuneTenant : EntraIDTenant
	{
		#region Non-observable

		private readonly MptAppSettings _mptAppSettings;
		private readonly IntuneAccountSettings _intuneAccountSettings;
		private readonly IDialogManager _dialogManager;
		private readonly INavigationService _navigationService;
		private readonly IUIDispatcher _uiDispatcher;
		private readonly IIntunewinFileBuilder _intunewinFileBuilder;
		private readonly IIntuneDeviceAppManager _intuneDeviceAppManager;
		private readonly IRelayCommand _openCommand;
		private readonly IRelayCommand _closeCommand;
		private readonly IRelayCommand _deleteCommand;
		private readonly IntuneAppTemplate _appTemplate;
		private readonly IntuneUpload _upload;
		private readonly IntuneApps _apps;

		#endregion

		#region Observable

		[ObservableProperty]
		private string _applicationId;

		[ObservableProperty]
		private string[] _scopes;

		[ObservableProperty]
		private List<MobileAppCategory> _categories;

		#endregion

		/// <summary>
		/// Instance fields cannot be used before the base constructor runs, so the provider is
		/// built by a static helper. That helper repeats the fallbacks used below for TenantId,
		/// ApplicationId and Scopes, and the two sets of fallbacks must stay the same.
		/// </summary>
		public IntuneTenant(MptAppSettings mptAppSettings, IntuneAccountSettings intuneAccountSettings, IDialogManager dialogManager, INavigationService navigationService, IUIDispatcher uiDispatcher, IIntunewinFileBuilder intunewinFileBuilder, IRelayCommand openCommand, IRelayCommand closeCommand, IRelayCommand deleteCommand) : base(CreateAuthenticationProvider(mptAppSettings, intuneAccountSettings))
		{
			_mptAppSettings = mptAppSettings;
			_intuneAccountSettings = intuneAccountSettings;
			_dialogManager = dialogManager;
			_navigationService = navigationService;
			_uiDispatcher = uiDispatcher;
			_intunewinFileBuilder = intunewinFileBuilder;
			_openCommand = openCommand;
			_closeCommand = closeCommand;
			_deleteCommand = deleteCommand;

			AccountIdentifier = intuneAccountSettings.AccountIdentifier;
			TenantId = intuneAccountSettings.TenantId ?? _mptAppSettings.Intune.Auth.DefaultTenantId;
			TenantName = intuneAccountSettings.TenantName;
			UserName = intuneAccountSettings.UserName;
			Logo = intuneAccountSettings.Logo;
			_applicationId = intuneAccountSettings.ApplicationId ?? mptAppSettings.Intune.Auth.DefaultClientId;
			_scopes = intuneAccountSettings.Scopes ?? mptAppSettings.Intune.Auth.DefaultScopes;
			_appTemplate = new IntuneAppTemplate(mptAppSettings.Intune, intuneAccountSettings.AppTemplate, dialogManager);
			_upload = new IntuneUpload(this);
			_apps = new IntuneApps(this);
			_intuneDeviceAppManager = new IntuneDeviceAppManager(_mptAppSettings.Intune, SilentATP);
			_categories = [];

			Messenger = WeakReferenceMessenger.Default;
			// The handler reaches the tenant through its recipient argument, r, rather than
			// capturing this. As a result, the weak-reference registration does not keep the
			// tenant alive.
			Messenger.Register<IntuneTenant, PropertyChangedMessage<IntuneApp.IntuneAppState>>(this, (r, m) =>
			{
				r.Receive(m);
			});
		}

		#region Observable properties

		public MptAppSettings MptAppSettings => _mptAppSettings;

		public IDialogManager DialogManager => _dialogManager;

		public INavigationService NavigationService => _navigationService;

		public IUIDispatcher UIDispatcher => _uiDispatcher;

		public IIntunewinFileBuilder IntunewinFileBuilder => _intunewinFileBuilder;

		public IIntuneDeviceAppManager IntuneDeviceAppManager => _intuneDeviceAppManager;

		public IRelayCommand OpenCommand => _openCommand;

		public IRelayCommand CloseCommand => _closeCommand;

		public IRelayCommand DeleteCommand => _deleteCommand;

		public IntuneAppTemplate AppTemplate => _appTemplate;

		public IntuneUpload Upload => _upload;

		public IntuneApps Apps => _apps;

		/// <summary>
		/// Both Graph requests start before either is awaited, so they run at the same time. Each
		/// helper catches its own errors and returns an empty list, so one failed load does not
		/// lose the other load's result.
		/// </summary>
		protected async override Task OnSuccessfulAuthenticationAsync(AuthenticationResult authenticationResult)
		{
			var categoriesTask = LoadCategories(GraphServiceClient);
			var loadGroupsTask = LoadGroups(GraphServiceClient);
			var categories = await categoriesTask;
			var groups = await loadGroupsTask;
			Categories = categories;
			AppTemplate.GroupAssignments.Initialize(groups);
		}

		protected override void OnSuccessfulAuthentication(AuthenticationResult authenticationResult)
		{
			_intuneAccountSettings.TenantName = TenantName;
			_intuneAccountSettings.TenantId = TenantId;
			_intuneAccountSettings.AccountIdentifier = AccountIdentifier;
			_intuneAccountSettings.UserName = UserName;
			_intuneAccountSettings.Logo = Logo;

			var intuneAuthSettings = _mptAppSettings.Intune.Auth;
			// Accounts can be null in loaded settings, and creating the list here lets the
			// Contains check and the Add work.
			intuneAuthSettings.Accounts ??= [];

			// The Contains check stops the same settings entry from being added twice when this
			// tenant authenticates again.
			if (!_mptAppSettings.Intune.Auth.Accounts.Contains(_intuneAccountSettings))
			{
				_mptAppSettings.Intune.Auth.Accounts.Add(_intuneAccountSettings);
			}

			_mptAppSettings.Intune.Save();
		}

		protected override Task OnUnsuccessfulAuthenticationAsync()
		{
			return Task.CompletedTask;
		}

		protected override Task OnSignOutAsync()
		{
			_mptAppSettings.Intune.Auth.Accounts.Remove(_intuneAccountSettings);
			_mptAppSettings.Intune.Save();
			return Task.CompletedTask;
		}

		/// <summary>
		/// An account is a duplicate only when a different saved entry has the same identifier as
		/// the signed-in account's home account id. When this tenant signs in again to its own
		/// account, the only match is its own settings object, which is filtered out, so the result
		/// is false.
		/// </summary>
		protected override bool IsDuplicateAccount(AuthenticationResult authenticationResult)
		{
			return !_mptAppSettings.Intune.Auth.Accounts.IsEmpty()
				&& _mptAppSettings.Intune.Auth.Accounts
				.Where(acc => acc != _intuneAccountSettings)
				.Any(acc => acc.AccountIdentifier == authenticationResult.Account.HomeAccountId.Identifier);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The token cache is kept in the app data directory under a cache name used for the Intune
		/// tenants.
		/// </summary>
		private static MsalAuthenticationProvider CreateAuthenticationProvider(MptAppSettings mptAppSettings, IntuneAccountSettings intuneAccountSettings)
		{
			var accountIdentifier = intuneAccountSettings.AccountIdentifier;
			var clientId = intuneAccountSettings.ApplicationId ?? mptAppSettings.Intune.Auth.DefaultClientId;
			var tenantId = intuneAccountSettings.TenantId ?? mptAppSettings.Intune.Auth.DefaultTenantId;
			var scopes = intuneAccountSettings.Scopes ?? mptAppSettings.Intune.Auth.DefaultScopes;
			return new MsalAuthenticationProvider(accountIdentifier, clientId, tenantId, scopes, null, MptAppSettings.AppDataDir, "msal-cache-intune");
		}

		private static async Task<List<MobileAppCategory>> LoadCategories(GraphServiceClient graphServiceClient)
		{
			try
			{
				var categoriesResponse = await graphServiceClient.DeviceAppManagement.MobileAppCategories.GetAsync(requestConfiguration =>
				{
					// Only the id and display name are requested, which is all the category list
					// uses.
					requestConfiguration.QueryParameters.Select = ["Id", "DisplayName"];
				});
				var categories = categoriesResponse?.Value;
				// Categories are sorted by display name, and a null response or a null value gives
				// an empty list instead of null.
				return categories?.OrderBy(x => x.DisplayName).Select(category =>
				{
					// An OData type is filled in only where Graph left it empty, so every returned
					// category carries a type value.
					category.OdataType ??= "#microsoft.graph.mobileAppCategory";
					return category;
				}).ToList() ?? [];
			}
			catch (Exception e)
			{
				Logger.Error("Failed to load categories.", e);
				return [];
			}
		}

		private static async Task<List<Microsoft.Graph.Beta.Models.Group>> LoadGroups(GraphServiceClient graphServiceClient)
		{
			var groups = new List<Microsoft.Graph.Beta.Models.Group>();
			try
			{
				var groupsResponse = await graphServiceClient.Groups.GetAsync(requestConfiguration =>
				{
					requestConfiguration.QueryParameters.Select = ["Id", "DisplayName"];
					// Groups are requested in pages of up to 999.
					requestConfiguration.QueryParameters.Top = 999;
				});
				// Each non-empty page is appended, and the loop stops on an empty page or when
				// there is no next link. For example, 2500 groups arrive as pages of 999, 999 and
				// 502. The third page has no next link, so the result holds all 2500.
				while (groupsResponse != null && groupsResponse.Value?.Any() == true)
				{
					groups.AddRange(groupsResponse.Value);
					if (groupsResponse.OdataNextLink.IsEmpty())
						break;
					// The next link is a complete URL, so it is used as the template as it stands
					// and sent straight through the request adapter.
					var requestInformation = new Microsoft.Kiota.Abstractions.RequestInformation
					{
						HttpMethod = Microsoft.Kiota.Abstractions.Method.GET,
						UrlTemplate = groupsResponse.OdataNextLink,
					};
					groupsResponse = await graphServiceClient.RequestAdapter.SendAsync(requestInformation, Microsoft.Graph.Beta.Models.GroupCollectionResponse.CreateFromDiscriminatorValue);
				}
			}
			catch (Exception e)
			{
				// On any failure, pages already collected are thrown away and an empty list is
				// returned, never a partial one.
				groups = new List<Microsoft.Graph.Beta.Models.Group>();
				Logger.Error("Failed to load assignment groups.", e);
			}
			return groups;
		}

		private void Receive(PropertyChangedMessage<IntuneApp.IntuneAppState> message)
		{
			// The delete command's CanExecute is re-evaluated only when an IntuneApp reports a
			// change to its State property.
			if (message.Sender is IntuneApp && message.PropertyName == "State")
			{
				DeleteCommand.NotifyCanExecuteChanged();
			}
		}
		#endregion
	}
}
