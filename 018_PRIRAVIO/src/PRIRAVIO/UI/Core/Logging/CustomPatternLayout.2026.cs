/*
 * Extends log4net's pattern layout so that the header and footer text set in configuration is
 * wrapped in a banner stamped with the current local time.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;
using static log4net.Appender.FileAppender;

namespace AVAIL.UI.Core.Logging
{
    /// <summary>
    /// Subclass of PatternLayout 
    /// adds static strings for Header and Footer to the normal pattern layout output. 
    /// </summary>
    public class CustomPatternLayout : PatternLayout
    {
        /// <summary>
        /// Empty defaults keep the banner intact when configuration sets no header or footer.
        /// </summary>
        private string mHeaderPatternString = "";
        private string mFooterPatternString = "";
        public CustomPatternLayout() : base() { }

        public CustomPatternLayout(string pattern) : base(pattern) { }

        public override string Header
        {
            // Builds the banner on each read, so the time shows when it is read; the setter keeps
            // only the inner text.
            get => $@"{Environment.NewLine}##### {mHeaderPatternString} ## STARTED @ {DateTime.Now} #####{Environment.NewLine}{Environment.NewLine}";
            set => mHeaderPatternString = value;
        }
        public override string Footer
        {
            // Ends with a single line break, while the header adds an extra blank line.
            get => $@"{Environment.NewLine}##### {mFooterPatternString} ## STOPPED @ {DateTime.Now} #####{Environment.NewLine}";
            set => mFooterPatternString = value;
        }
    }
}
