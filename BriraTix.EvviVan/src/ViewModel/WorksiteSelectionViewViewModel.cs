/*
 * Loads the worksites the user can choose from an LMS REST service. It keeps them as a full list
 * plus a filtered, sortable list for the UI, and it writes the chosen worksite names and the
 * service URL into configuration. RetrieveWorksites fills FullItems and copies it into Items, and
 * FilterList and SortList then rebuild Items from FullItems. OnSaveSelected reads the selections
 * from FullItems, updates the config, closes the selection view and opens the result view with the
 * outcome. SortAscendSelect is shared state across these methods: null keeps the server order,
 * while true or false picks a direction.
 */
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using BriraTix.EvviVan.Model;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Category = BriraTix.Core.Interface.Category;

namespace BriraTix.EvviVan.ViewModel
{
    public class WorksiteSelectionViewViewModel : ObservableObject, INotifyPropertyChanged, IWorksiteSelectionViewViewModel
    {
        //List of static variables
        private const string ExcludedWorsiteName = "GLOBAL";
        /// <summary>
        /// Icons for the sort-direction arrow, parsed once and shared by every instance.
        /// </summary>
        private static readonly Geometry _AscGeometryNew = Geometry.Parse("M0,5.3L0.9,6.2 4.6,2.5 4.6,10.6 6,10.6 6,2.5 9.7,6.2 10.6,5.3 5.3,0 0,5.3z");
        private static readonly Geometry _DescGeometryNew = Geometry.Parse("M10.7,5.3L9.7,4.4 6,8.1 6,0 4.7,0 4.7,8.1 0.9,4.4 0,5.3 5.3,10.6 10.7,5.3z");
        /// <summary>
        /// Null leaves Items in the order it was built, true sorts A to Z, and false sorts Z to A.
        /// </summary>
        public bool? SortAscendSelect = null;
        /// <summary>
        /// Set through SetSaveSelected and reset to false by the constructor; while it is true,
        /// ExecuteWebsiteSelection does nothing.
        /// </summary>
        public bool SaveSelected = false;

        private readonly IMessages _sisMsg;
        private readonly IQuatetroConfig _sisConfig;
        private readonly ISimpleSoap _simpleSoap;
        private readonly IRestWorksite _restWorksite;
        private readonly IRestCourse _restCourse;
        private readonly IRestUser _restUser;
        private readonly ITokenManager _tokenManager;
        private readonly ICustomLogger _logger;
        private readonly IContainerProvider _containerProvider;
        private IWorksiteSelectionResultCommand _worksiteSelectionResultCommand;
        private IWorksiteSelectionViewCloseCommand _worksiteSelectionViewCloseCommand;
        private IAuthenicateWorksiteWebsiteViewCommand _authenicateWorksiteWebsiteViewCommand;

        //List of variables / properties
        public ObservableCollection<WorkSiteItem> Items { get; set; } = new ObservableCollection<WorkSiteItem>();
        /// <summary>
        /// Master list of the fetched worksites and their selections; filtering and sorting rebuild
        /// Items from it, while AddItem and RemoveItem change Items alone.
        /// </summary>
        public List<WorkSiteItem> FullItems { get; set; } = new List<WorkSiteItem>();
        public ICommand WorksiteSelectionResultCommand
        {
            // Each command is resolved on first read and cached for the life of this view model.
            get { return _worksiteSelectionResultCommand ?? (_worksiteSelectionResultCommand = _containerProvider.Resolve<IWorksiteSelectionResultCommand>()); }
        }
        public ICommand WorksiteSelectionViewCloseCommand
        {
            get { return _worksiteSelectionViewCloseCommand ?? (_worksiteSelectionViewCloseCommand = _containerProvider.Resolve<IWorksiteSelectionViewCloseCommand>()); }
        }
        public ICommand AuthenicateWorksiteWebsiteViewCommand
        {
            get { return _authenicateWorksiteWebsiteViewCommand ?? (_authenicateWorksiteWebsiteViewCommand = _containerProvider.Resolve<IAuthenicateWorksiteWebsiteViewCommand>()); }
        }
        public string ShowAll => _sisMsg.getMessage("ShowAll");
        private bool _areAnyWorksitesSelected;
        public bool AreAnyWorksitesSelected
        {
            get { return _areAnyWorksitesSelected; }
            set
            {
                if (_areAnyWorksitesSelected != value)
                {
                    _areAnyWorksitesSelected = value;
                    OnPropertyChanged(nameof(AreAnyWorksitesSelected));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public WorksiteSelectionViewViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            this._sisMsg = containerProvider.Resolve<IMessages>();
            this._sisConfig = containerProvider.Resolve<IQuatetroConfig>();
            this._simpleSoap = containerProvider.Resolve<ISimpleSoap>();
            this._restWorksite = containerProvider.Resolve<IRestWorksite>();
            this._restCourse = containerProvider.Resolve<IRestCourse>();
            this._tokenManager = containerProvider.Resolve<ITokenManager>();
            this._logger = containerProvider.Resolve<ICustomLogger>();
            _restUser = containerProvider.Resolve<IRestUser>();

            // The fetch runs synchronously in the constructor. On any failed call it returns
            // before Items and FullItems are rebuilt, so both stay empty.
            RetrieveWorksites();
            SaveSelected = false;
        }
        public void RetrieveWorksites()
        {
            // A URL already held by the token manager wins over configuration, and only an empty
            // one falls back to lms_url.
            string url = _tokenManager.GetInputWorksiteManagerURL();
            //Load from config if not ablready stored in token manager
            if (String.IsNullOrEmpty(url) == true)
            {
                url = _sisConfig.getConfigValue("//webservices//lms_url");
                // Only the stored copy is scrubbed; the rest of this call keeps using the
                // unscrubbed config value.
                _tokenManager.SetInputWorksiteManagerURL(_tokenManager.ScrubUrl(url));
            }
            //Setup Rest Client
            string hostName = Regex.Replace(url, @"^https?://", "", RegexOptions.IgnoreCase);
            IRestClient client = _restCourse.CreateRestClient(_simpleSoap.Protocol, hostName);
            string location = _sisConfig.getConfigValue("//webservices//location");

            List<IWorksite> worksites;
            HttpStatusCode httpStatusCode;
            string httpErrorMsg;
            IErrorResponse errorResponse;
            // This token authorizes the list and user calls, while the single-worksite lookup
            // below uses the Quatetro role token.
            AuthenticationToken authenticationToken = new AuthenticationToken
            {
                token = _tokenManager.GetWorksiteManagerToken()
            };

            //Get worksites
            if (_restWorksite.GetWorksites(
                client,
                authenticationToken,
                out worksites,
                out httpStatusCode,
                out httpErrorMsg,
                out errorResponse
                ) == false)
            {
                // If an earlier call had succeeded, returning here keeps that earlier list.
                _logger.Log($"GetWorksites - Failed to get list of worksites. HTTP Error Code: {(int)httpStatusCode} HTTP Error Message: {httpErrorMsg}", Category.Exception, Priority.Medium);
                return; // exit if failed to get worksites
            }

            //Append current worksite if worksites list is empty
            //*A user who cannot access the worksite list above gets their currently assigned LMS worksite as the list
            if (!worksites.Any())
            {
                //Get user info 
                IUser user;
                // For an empty list, the user's own worksite is looked up and becomes the only
                // entry, but only if every call succeeds and returns non-null.
                if (_restUser.GetUser(
                    client,
                    authenticationToken,
                    out user,
                    out httpStatusCode,
                    out httpErrorMsg,
                    out errorResponse
                    ) == false)
                {
                    _logger.Log($"GetWorksites - Failed to get user information. HTTP Error Code: {(int)httpStatusCode} HTTP Error Message: {httpErrorMsg}", Category.Exception, Priority.Medium);
                    return; // exit if failed to get worksites
                }

                // A null user or a null worksite is not logged, and the list simply stays empty.
                if (user != null)
                {
                    //Get Worksite info for User
                    IWorksite worksite;
                    if (_restWorksite.GetWorksite(
                        client,
                        user.worksite.id,
                        _tokenManager.GetQuatetroRoleAuthenticationToken(),
                        out worksite,
                        out httpStatusCode,
                        out httpErrorMsg,
                        out errorResponse
                        ) == false)
                    {
                        _logger.Log($"GetWorksites - Failed to get worksite data. HTTP Error Code: {(int)httpStatusCode} HTTP Error Message: {httpErrorMsg}", Category.Exception, Priority.Medium);
                        return; // exit if failed to get worksites
                    }

                    if (worksite != null)
                    {
                        worksites.Add(worksite);
                    }
                }
            }

            //Rebuilds full worksite list into view model and excludes globals
            this.Items = new ObservableCollection<WorkSiteItem>();
            // New collection objects replace the old ones, and these auto-properties raise no
            // PropertyChanged for the swap.
            this.FullItems = new List<WorkSiteItem>();

            foreach (IWorksite worksite in worksites.Where(w => !String.Equals(w.name, ExcludedWorsiteName, StringComparison.OrdinalIgnoreCase)))
            {
                FullItems.Add(new WorkSiteItem
                {
                    IsSelected = false,
                    WorkSiteName = worksite.name,
                    id = worksite.id
                });
            }
            //Reset sorting to match intialized
            SortAscendSelect = null;
            // Items starts in server order because SortAscendSelect was just reset, and every
            // entry is unselected, so AreAnyWorksitesSelected ends false.
            this.Items.AddRange(FullItems);

            //Set boolean for no worksite configured
            CheckAnyWorksiteSelected();
        }
        /// <summary>
        /// searchText must not be null, and an empty string matches every name because IndexOf of
        /// "" returns 0. Matching is a case-insensitive substring test, so "nor" keeps "North
        /// Campus".
        /// </summary>
        public void FilterList(string searchText)
        {
            Items.Clear();
            Items.AddRange(FullItems.Where(FullItem => FullItem.WorkSiteName.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0));
            SortList();
        }
        public void SortList()
        {
            if (SortAscendSelect == null)
            {
                return;
            }

            List<WorkSiteItem> globalsSorted;

            if (SortAscendSelect == true)
            {
                globalsSorted = Items.OrderBy(item => item.WorkSiteName).ToList();
            }
            else
            {
                globalsSorted = Items.OrderByDescending(item => item.WorkSiteName).ToList();
            }

            // The sorted copy is taken with ToList before Clear; a lazy sort over Items would find
            // nothing left to add back after the clear.
            Items.Clear();
            Items.AddRange(globalsSorted);
        }
        public void SortAscendSelected(System.Windows.Shapes.Path arrowSortPath)
        {
            // Null or false becomes ascending and true becomes descending, so clicks go null,
            // true, false, true, and the arrow icon follows.
            if (SortAscendSelect == null || SortAscendSelect == false)
            {
                arrowSortPath.Data = _AscGeometryNew;
                SortAscendSelect = true;
            }
            else //SortAscendSelect == true
            {
                arrowSortPath.Data = _DescGeometryNew;
                SortAscendSelect = false;
            }
            SortList();
        }
        /// <summary>
        /// Sets only the icon and leaves SortAscendSelect as it is, so after a fresh load the arrow
        /// shows ascending while Items is still in server order.
        /// </summary>
        public void SetArrow(Path arrowSortPath)
        {
            //Defaults to ascending on install
            arrowSortPath.Data = _AscGeometryNew;
        }
        public bool OnSaveSelected()
        {
            //Remove old protocol to selected
            string trimUrl = _tokenManager.GetInputWorksiteManagerURL();
            if (trimUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                trimUrl = trimUrl.Substring("https://".Length); // Remove "https://"
            }
            else if (trimUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                trimUrl = trimUrl.Substring("http://".Length); // Remove "http://"
            }

            // Selections come from FullItems, so worksites hidden by the current filter still
            // count.
            List<string> selectedWorksiteOptions = FullItems
                .Where(item => item.IsSelected)
                .Select(item => item.WorkSiteName)
                .ToList(); // Get all worksites selected

            //Pushes the changes into config
            bool success = _sisConfig.UpdateConfigValueWithChildren("//webservices//roaming_work_sites", selectedWorksiteOptions, "option")
                && _sisConfig.UpdateConfigValue("//webservices//lms_url", trimUrl)
                && _sisConfig.UpdateConfigValue("//webservices//url", trimUrl + "plugins/quatetro/public/quatetro_webservices.php")
                && _sisConfig.UpdateConfigValue("//webservices//rest_url", trimUrl);

            // The && chain stops at the first config write that fails, so earlier writes stay and
            // later ones are skipped. The url entry joins trimUrl directly to the plugin path, so
            // trimUrl needs a trailing slash. The selection view closes before the result view
            // opens with success as its parameter, whether or not the writes succeeded.
            WorksiteSelectionViewCloseCommand.Execute(null);
            WorksiteSelectionResultCommand.Execute(success);

            return success;
        }
        /// <summary>
        /// Changes Items only, so the next FilterList drops an added item and restores a removed
        /// one.
        /// </summary>
        public void AddItem(WorkSiteItem newItem)
        {
            Items.Add(newItem);
        }
        public void RemoveItem(WorkSiteItem item)
        {
            Items.Remove(item);
        }
        public void CheckAnyWorksiteSelected()
        {
            // Reads FullItems rather than Items, so a selected worksite hidden by the filter still
            // makes this true; an empty list gives false.
            AreAnyWorksitesSelected = FullItems.Any(item => item.IsSelected);
        }
        public void ExecuteWebsiteSelection()
        {
            if (SaveSelected == false)
            {
                AuthenicateWorksiteWebsiteViewCommand.Execute(null);
            }
        }
        public void SetSaveSelected(bool value)
        {
            SaveSelected = value;
        }
    }
}
