using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AVAIL.Infrastructure.Interfaces;
using Avail.RevitPlugin.UI.Converters;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;
using Xunit;

namespace Avail.Tests.Plugin
{
    public class PluginHelperTests
    {
        [Fact]
        public void EveryItemKindAndContentTabHasAnAnalyticsCategory()
        {
            // The navigator and the content window index these maps with any item or tab.
            foreach (ItemType itemType in Enum.GetValues(typeof(ItemType)))
            {
                Assert.False(string.IsNullOrEmpty(Mappings.ITEM_TYPE_MAPPING[itemType]));
            }

            foreach (TabContentType tab in Enum.GetValues(typeof(TabContentType)))
            {
                Assert.False(string.IsNullOrEmpty(Mappings.TAB_CONTENT_TYPE_MAPPING[tab]));
            }
        }

        [Fact]
        public void StartupJsonSettingsReadInterfaceListsAsTheirModels()
        {
            // As Application.OnStartup sets JsonConvert.DefaultSettings.
            var settings = new JsonSerializerSettings
            {
                Converters = new List<JsonConverter> { new ConcreteListType2Converter<IParameter, Parameter>() }
            };

            var json = JsonConvert.SerializeObject(new List<IParameter> { new Parameter { Key = "Width", Value = "10" } }, settings);
            var parameters = JsonConvert.DeserializeObject<List<IParameter>>(json, settings);

            var parameter = Assert.IsType<Parameter>(Assert.Single(parameters));
            Assert.Equal("Width", parameter.Key);
            Assert.Equal("10", parameter.Value);
            // Only the interface lists are claimed, so other members keep their usual handling.
            Assert.False(new ConcreteListType2Converter<IParameter, Parameter>().CanConvert(typeof(object)));
        }

        [Fact]
        public void IfcGuidTurnsBackIntoItsGuid()
        {
            var guid = Guid.NewGuid();
            Assert.Equal(guid, ToIfcGuid(guid).FromIfcGUID());
            Assert.Throws<ArgumentException>(() => "not an ifc guid".FromIfcGUID());
        }

        [Fact]
        public void DesktopInfoPointsAtTheDesktopExecutable()
        {
            var info = new AvailDesktopInfo { InstallLocation = System.IO.Path.GetTempPath() };
            Assert.Equal(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Avail.exe"), info.ExecutablePath);
            // No executable there: the open and reconnect buttons are not offered.
            Assert.False(info.IsSearchBarVisible());
        }

        /// <summary>
        /// The IFC compression written independently: the GUID's 128 bits (in its text order) as 22
        /// base-64 digits.
        /// </summary>
        private static string ToIfcGuid(Guid guid)
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
            var hex = guid.ToString("N");
            var number = BigInteger.Parse("0" + hex, System.Globalization.NumberStyles.HexNumber);
            var digits = new char[22];
            for (var i = 21; i >= 0; i--)
            {
                digits[i] = chars[(int)(number % 64)];
                number /= 64;
            }

            return new string(digits);
        }
    }
}
