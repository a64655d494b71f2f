/*
 * Keeps every user setting in static fields and writes them back through Settings.Default. Init
 * must run first: it fills each field from its stored JSON string or scalar, and falls back to a
 * new default object when deserialization gives null. Before Init, most calls would hit a null
 * field. Each Save method changes one value in memory, then calls SaveSettings, which writes all
 * nine values back and saves them together. Per-channel state is found or created on demand by
 * GetState, and several Save methods route through it.
 */
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.ViewModels;

using Hydrogen.Net.Core.Models;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Avail.UI.Properties;

namespace Avail.UI.UserSettings
{
    /// <summary>
    /// Main helper functions for user settings.
    /// </summary>
    internal static class UserSettingsHelper
    {
        #region Fields

        /// <summary>
        /// Holds the last selected channel and every ChannelState. GetState adds to this list, and
        /// SaveSettings writes it as the ChannelSettings JSON.
        /// </summary>
        private static ChannelSettings _settings;
        private static RecentChannelsList _recentChannels;
        private static PinnedChannelsList _pinnedChannels;
        private static ChannelListSettings _listSettings;
        /// <summary>
        /// Stored as an int and cast to ViewMode when read. These starting values apply only until
        /// Init loads the saved ones.
        /// </summary>
        private static int _mainViewMode = 0;
        private static double _mainIconRatio = 2.0d;
        private static bool _isNavigationPanelOpen = false;
        private static SortSettings _crossChannelSortSettings;
        private static PaletteSettings _paletteSettings;

        #endregion Fields

        #region Public Methods
        /// <summary>
        /// Each loader only reads Settings.Default and sets its own field, so the loaders do not
        /// depend on one another's order.
        /// </summary>
        public static void Init()
        {
            LoadUserSettings();
            LoadRecentChannels();
            LoadPinnedChannels();
            LoadListSortSetting();
            LoadMainIconRatioSetting();
            LoadMainViewModeSetting();
            LoadNavigationPanelSetting();
            LoadCrossChannelSortSettings();
            LoadPaletteSettings();
        }

        public static void SaveCrossChannelSortSettings(string description, ListSortDirection direction)
        {
            _crossChannelSortSettings.SortDescription = description;
            _crossChannelSortSettings.SortDirection = direction;
            SaveSettings();
        }

        public static void SavePaletteSettings(string creatorDescription, string description, ListSortDirection direction)
        {
            _paletteSettings.SortSettings.SortDescription = description;
            _paletteSettings.SortSettings.SortDirection = direction;
            _paletteSettings.CreatorDescription = creatorDescription;
            SaveSettings();
        }

        public static void SaveSelectedFilters(Guid channelId, IParameter[] parameters)
        {
            var state = GetState(channelId);

            // An empty array clears the existing list in place. A non-empty one replaces the list
            // with a new one.
            if (parameters.Count() > 0)
            {
                var parms = new List<Parameter>();
                // Items are added from parallel workers under a lock, so the saved order can
                // differ from the input order. Any element that is not a Parameter makes the cast
                // throw.
                Parallel.ForEach(parameters, p => { lock (parms) { parms.Add((Parameter)p); } });
                state.Parameters = parms;
            }
            else
            {
                state.ClearParameters();
            }

            SaveSettings();
        }

        public static void SaveSearchTerms(Guid channelId, string terms)
        {
            ChannelState state = GetState(channelId);
            state.SearchTerm = terms;
            SaveSettings();
        }

        public static ChannelState LoadChannelPreviousState(Guid channelId)
        {
            return GetState(channelId);
        }

        public static void SaveViewMode(Guid channelId, ViewMode viewMode)
        {
            var state = GetState(channelId);
            state.ViewMode = viewMode;
            SaveSettings();
        }

        public static void SaveIconRatio(Guid channelId, double IconRatio)
        {
            var state = GetState(channelId);
            state.IconRatio = IconRatio;
            SaveSettings();
        }

        public static void SaveFilterWrapState(Guid channelId, bool wrapState)
        {
            var state = GetState(channelId);
            state.WrapFilters = wrapState;
            SaveSettings();
        }

        public static void SaveKeyCardOnState(Guid channelId, bool isOn)
        {
            var state = GetState(channelId);
            state.ShowKeyCards = isOn;
            SaveSettings();
        }

        public static void SaveKeyCardColumns(Guid channelId, int numColumns)
        {
            var state = GetState(channelId);
            state.KeyCardColumns = numColumns;
            SaveSettings();
        }

        public static double GetMainIconRatio()
        {
            return _mainIconRatio;
        }

        public static void SaveMainIconRatio(double mainIconRatio)
        {
            _mainIconRatio = mainIconRatio;
            SaveSettings();
        }

        public static ViewMode GetMainViewMode()
        {
            return (ViewMode)_mainViewMode;
        }

        public static void SaveMainViewMode(ViewMode mode)
        {
            _mainViewMode = (int)mode;
            SaveSettings();
        }

        public static bool GetNavigationPanelState()
        {
            return _isNavigationPanelOpen;
        }

        public static void SaveNavigationPanelState(bool isopen)
        {
            _isNavigationPanelOpen = isopen;
            SaveSettings();
        }

        public static double GetIconRatio(Guid channelId)
        {
            return GetState(channelId).IconRatio;
        }

        public static Guid LastSelectedChannel()
        {
            return _settings.ChannelId;
        }

        public static void SaveLastSelectedChannel(Guid channelId)
        {
            _settings.ChannelId = channelId;
            SaveSettings();
        }

        public static void SaveListSortSetting(ListSort sort)
        {
            _listSettings.ListSettings = sort;
            SaveSettings();
        }

        /// <summary>
        /// Keeps at most five recent channels, with the oldest at index 0. A channel already in the
        /// list is not moved, and Guid.Empty is returned. For example, adding f to [a,b,c,d,e]
        /// gives [b,c,d,e,f] and returns a.
        /// </summary>
        public static Guid SaveRecentChannel(Guid channelId)
        {
            Guid removedChannel = default(Guid);

            if (!_recentChannels.RecentChannels.Any(item => item == channelId))
            {
                if (_recentChannels.RecentChannels.Count > 4)
                {
                    removedChannel = _recentChannels.RecentChannels.ElementAt(0);
                    _recentChannels.RecentChannels.RemoveAt(0);
                }

                _recentChannels.RecentChannels.Add(channelId);
                SaveSettings();
            }

            return removedChannel;
        }

        public static void SavePinnedChannel(Guid channelID)
        {
            if (!_pinnedChannels.PinnedChannels.Any(item => item == channelID))
            {
                _pinnedChannels.PinnedChannels.Add(channelID);
                SaveSettings();
            }
        }

        public static void RemovePinnedChannel(Guid channelID)
        {
            var index = 0;
            var found = false;

            // The loop runs to the end, so if the id appears more than once, the last match is the
            // one removed.
            for (var i = 0; i < _pinnedChannels.PinnedChannels.Count; i++)
            {
                if (channelID == (_pinnedChannels.PinnedChannels[i]))
                {
                    found = true;
                    index = i;
                }
            }

            if (found)
            {
                _pinnedChannels.PinnedChannels.RemoveAt(index);
            }

            // Saves even when no match was found.
            SaveSettings();
        }

        /// <summary>
        /// Returns the live list, so a caller that changes it alters the in-memory state without
        /// saving it.
        /// </summary>
        public static List<Guid> GetRecentChannels()
        {
            return _recentChannels.RecentChannels;
        }

        public static List<Guid> GetPinnedChannels()
        {
            return _pinnedChannels.PinnedChannels;
        }

        public static SortSettings GetCrossChannelSortSettings()
        {
            return _crossChannelSortSettings;
        }

        public static PaletteSettings GetPaletteSettings()
        {
            return _paletteSettings;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This loader and the other object loaders below follow one pattern: deserialize the
        /// stored JSON, and use a new default instance when the result is null.
        /// </summary>
        private static void LoadCrossChannelSortSettings()
        {
            _crossChannelSortSettings = JsonConvert.DeserializeObject<SortSettings>(
                Settings.Default.CrossChannelSettings);
            if (_crossChannelSortSettings == null)
            {
                _crossChannelSortSettings = new SortSettings();
            }
        }

        private static void LoadPaletteSettings()
        {
            _paletteSettings = JsonConvert.DeserializeObject<PaletteSettings>(
                Settings.Default.PaletteSettings);
            if (_paletteSettings == null)
            {
                _paletteSettings = new PaletteSettings();
            }
        }

        private static void LoadListSortSetting()
        {
            _listSettings = JsonConvert.DeserializeObject<ChannelListSettings>(Settings.Default.ListSortSetting);
            if (_listSettings == null)
            {
                _listSettings = new ChannelListSettings();
            }
        }

        private static void LoadUserSettings()
        {
            _settings = JsonConvert.DeserializeObject<ChannelSettings>(Settings.Default.ChannelSettings);
            if (_settings == null)
            {
                _settings = new ChannelSettings();
            }
        }

        private static void LoadRecentChannels()
        {
            _recentChannels = JsonConvert.DeserializeObject<RecentChannelsList>(Settings.Default.RecentChannelsList);
            if (_recentChannels == null)
            {
                _recentChannels = new RecentChannelsList();
            }
        }

        private static void LoadPinnedChannels()
        {
            _pinnedChannels = JsonConvert.DeserializeObject<PinnedChannelsList>(Settings.Default.PinnedChannelsList);
            if (_pinnedChannels == null)
            {
                _pinnedChannels = new PinnedChannelsList();
            }
        }

        private static void LoadNavigationPanelSetting()
        {
            _isNavigationPanelOpen = Settings.Default.IsNavigationPanelOpen;
        }

        private static void LoadMainIconRatioSetting()
        {
            _mainIconRatio = Settings.Default.MainIconRatio;
        }

        private static void LoadMainViewModeSetting()
        {
            _mainViewMode = Settings.Default.MainViewMode;
        }

        /// <summary>
        /// Saves the user settings.
        /// </summary>
        private static void SaveSettings()
        {
            // Writes all nine settings in one pass, so one change also writes back whatever was
            // loaded or changed for the others.
            Settings.Default.PinnedChannelsList = JsonConvert.SerializeObject(_pinnedChannels);
            Settings.Default.RecentChannelsList = JsonConvert.SerializeObject(_recentChannels);
            Settings.Default.ChannelSettings = JsonConvert.SerializeObject(_settings);
            Settings.Default.ListSortSetting = JsonConvert.SerializeObject(_listSettings);
            Settings.Default.CrossChannelSettings = JsonConvert.SerializeObject(_crossChannelSortSettings);
            Settings.Default.PaletteSettings = JsonConvert.SerializeObject(_paletteSettings);
            Settings.Default.MainViewMode = _mainViewMode;
            Settings.Default.MainIconRatio = _mainIconRatio;
            Settings.Default.IsNavigationPanelOpen = _isNavigationPanelOpen;
            Settings.Default.Save();
        }
        #endregion Private Methods

        #region Channel Methods

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <param name="channelId">The channel id.</param>
        /// <returns></returns>
        public static ChannelState GetState(Guid channelId)
        {
            // Finds the first state whose ChannelId matches. A missing channel gets a new default
            // state, which is added to the list and saved at once.
            var model = _settings.ChannelStates.FirstOrDefault(item => item.ChannelId == channelId);

            if (model == null)
            {
                model = new ChannelState(channelId);
                _settings.ChannelStates.Add(model);
                SaveSettings();
            }

            //sanity check, if for some reason our icon size is larger than the max, reset.
            if (model.IconRatio > IconStateConstants.DEFAULT_MAX_ICON_SIZE)
            {
                // An icon ratio above 2.1 is reset to 1.6 in the stored object, and it is not
                // saved until the next SaveSettings. For example, 2.5 becomes 1.6. Values below
                // the minimum are returned unchanged.
                model.IconRatio = IconStateConstants.DEFAULT_ICON_SIZE;
            }

            return model;
        }
        #endregion
    }
}
