/*
 * Checks every item of one channel for a reachable location and collects the items that fail. Run
 * works out the page count from the channel's ContentCount and fetches each page in turn through
 * LoadPageOfContentNoFilters, which queries the channel service with a fixed page size and the
 * paging state returned by the previous page. OnRun wraps Run for the start command, setting
 * IsBusy and moving AuditStep from PreProcess to UserAction or Completed. Errors and ErrorsCount
 * are assigned only once, after every page has been read.
 */
using Avail.UI.Commands;
using Avail.UI.Models;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Authorization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Avail.UI.ViewModels
{
    public class ChannelAuditViewModel : ViewModelBase
    {
        private const int DEFAULT_ITEMS_PER_PAGE = 200;

        private ChannelAction _action;
        private int _errorCount;
        private List<IContent> _errors = new List<IContent>();
        private IChannelService _channelService;
        private ChannelViewModel _channel;
        private AuditStep _auditStep;

        /// <summary>
        /// A new RelayCommand is built on each read of the property.
        /// </summary>
        public ICommand StartCommand => new RelayCommand(this.OnRun);

        public ChannelAction Action
        {
            get => _action;
            set => this.Set(ref _action, value);
        }

        public List<IContent> Errors
        {
            get => _errors;
            set => this.Set(ref _errors, value);
        }

        public int ErrorsCount
        {
            get => _errorCount;
            set => this.Set(ref _errorCount, value);
        }

        public AuditStep AuditStep
        {
            get => _auditStep;
            set => this.Set(ref _auditStep, value);
        }

        public ChannelAuditViewModel() { }

        /// <summary>
        /// The parameterless constructor leaves both fields null, so Run needs an instance built
        /// through this constructor.
        /// </summary>
        public ChannelAuditViewModel(IChannelService channelService, ChannelViewModel channel)
        {
            this._channelService = channelService;
            this._channel = channel;
        }

        /// <summary>
        /// Fire-and-forget entry point for the command. AuditStep ends as UserAction when any
        /// errors were found or the run failed, otherwise Completed. Because the finally block runs
        /// even when Run throws, a failed audit still ends in one of these two states.
        /// </summary>
        public async void OnRun()
        {
            AuditStep = AuditStep.PreProcess;
            IsBusy = true;
            bool failed = false;
            try
            {
                await Run();
            }
            catch (Exception)
            {
                failed = true;
                return;
            }
            finally
            {
                if (failed || Errors.Any())
                {
                    AuditStep = AuditStep.UserAction;
                }
                else
                {
                    AuditStep = AuditStep.Completed;
                }

                IsBusy = false;
            }
        }

        public async Task Run(CancellationToken ct = default)
        {
            // Pages are numbered from 1, and "START" is the paging state sent with the first
            // request; each later request carries the state returned by the page before it.
            int nextPage = 1;

            string pagingState = "START";
            // Errors are gathered locally and published in one assignment at the end, so a run
            // that throws leaves Errors and ErrorsCount as they were.
            List<IContent> localErrors = new List<IContent>();

            // Ceiling division: 450 items gives (450 + 199) / 200 = 3 pages, 400 gives exactly 2,
            // and 0 gives 0, in which case the loop never runs and Errors ends empty.
            int numPages = (_channel.ContentCount + DEFAULT_ITEMS_PER_PAGE - 1) / DEFAULT_ITEMS_PER_PAGE;
            int maxPage = numPages;
            
            while (nextPage <= maxPage)
            {
                // A page that fails to load throws, which ends the run instead of skipping its
                // items and moving on to the next page.
                PageInformation pageInfo = await LoadPageOfContentNoFilters(nextPage, pagingState, ct);
                foreach(IContent item in pageInfo.PageOfContent)
                {
                    try
                    {
                        // An item passes when it has a location that is a local file, or is a
                        // navigable URL, or is a dynamic path; && binds tighter than ||, so only
                        // the local-file test needs HasLocation.
                        if (!(item.HasLocation() && item.IsLocalFile() || item.IsNavigableUrl() || item.IsDynamicPath))
                        {
                            localErrors.Add(item);
                        }
                    }                   
                    catch (UnauthorizedAccessException)
                    {
                        // Access, missing-file and other IO failures raised while testing an item
                        // count that item as an error.
                        localErrors.Add(item);
                    }
                    catch (FileNotFoundException)
                    {
                        localErrors.Add(item);
                    }
                    catch (IOException)
                    {
                        localErrors.Add(item);
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is only logged; the item is left out of the error
                        // list and the loop continues with the next item.
                        LOG.Error(ex);                        
                    }

                }


                // The state returned with this page is what the next request sends.
                pagingState = pageInfo.PagingState;
                nextPage++;
            }

            Errors = localErrors;
            ErrorsCount = localErrors.Count;
        }

        /// <summary>
        /// Load page using the itemsPerPage and page number
        /// </summary>
        private async Task<PageInformation> LoadPageOfContentNoFilters(int nextPage, string pagingState, CancellationToken ct = default)
        {
            PageInformation pg = new PageInformation();
            try
            {
                // The request asks for one page of DEFAULT_ITEMS_PER_PAGE items, filtered to this
                // channel's id only.
                var searchRequest = new SearchRequest(nextPage, DEFAULT_ITEMS_PER_PAGE, pagingState).AddChannel(this._channel.Channel.Id);
                IAdvancedContentSearchResult content = await _channelService.SearchAsync(_channel.Channel, searchRequest, ct, Constants.CLAIMS_CONTENT);
                pg.Result = content;
                pg.PageOfContent = content.Results;
                pg.ResultSize = content.ResultSize;
                pg.PagingState = content.PagingState;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so the caller's loop stops at the first page
                // that fails to load.
                LOG.Debug("Error while getting page of content", ex);
                pg.PageOfContent = new List<IContent>();
                pg.ResultSize = 0;
                throw;
            }

            return pg;
        }
    }
}
