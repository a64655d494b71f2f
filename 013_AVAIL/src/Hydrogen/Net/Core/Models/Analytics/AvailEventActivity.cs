/*
 * Builds an analytics event tied to a channel, a content item and up to two key-value parameters.
 * Callers set those properties, then call SetCustomDimensions, which first writes the base user,
 * account and source dimensions and then copies each non-null object's fields into its dimension
 * slots. A null object writes nothing, so its slots keep the "-" placeholder from the base
 * constructor.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Analytics.Enums;
using AvailAnalytics.Activities;

namespace Hydrogen.Net.Core.Models.Analytics
{
    public class AvailEventActivity : EventActivityBase, IAvailEventActivity
    {
        private IChannel mChannel;
        private IContent mContent;
        private IParameter mParameter;
        private IParameter mNewParameter;

        public virtual IChannel Channel { 
            get => mChannel;
            set => mChannel = value;
        }
        public virtual IContent Content
        {
            get => mContent;
            set => mContent = value;
        }
        public virtual IParameter Parameter
        {
            get => mParameter;
            set => mParameter = value;
        }
        public virtual IParameter NewParameter
        {
            get => mNewParameter;
            set => mNewParameter = value;
        }

        public AvailEventActivity(string action, string category, string label = null, int? value = 1) : base(action, category, label, value)
        {
            // Runs after the base constructor's placeholder fill; a subclass constructor such as
            // PluginEventActivity's runs later and replaces this value.
            SourceApplication = "AVAIL";
        }

        public override void SetCustomDimensions()
        {
            base.SetCustomDimensions();
            SetCustomDimension(Channel);
            SetCustomDimension(Content);
            SetCustomDimension(Parameter);
            // The pair overload writes Custom1 and Custom2 again from Parameter with the same
            // values, then Custom3 and Custom4 from NewParameter; with Parameter null and
            // NewParameter set, only Custom3 and Custom4 change.
            SetCustomDimension(Parameter, NewParameter);
        }

        public void SetCustomDimension(IChannel channel)
        {
            // A null channel skips both writes, leaving ChannelID and ChannelName at "-".
            if (channel != null)
            {
                SetCustomDimension(Dimension.ChannelID, channel.Id.ToString());
                SetCustomDimension(Dimension.ChannelName, channel.Name);
            }
        }
        public void SetCustomDimension(IContent content)
        {
            if (content != null)
            {
                SetCustomDimension(Dimension.Filename, content.Title.ToString());
                SetCustomDimension(Dimension.AVAID, content.Id.ToString());
            }
        }
        public void SetCustomDimension(IParameter parameter)
        {
            if (parameter != null)
            {
                SetCustomDimension(Dimension.Custom1, parameter.Key);
                SetCustomDimension(Dimension.Custom2, parameter.Value);
            }
        }
        public void SetCustomDimension(IParameter parameter, IParameter newParameter)
        {
            if (parameter != null)
            {
                SetCustomDimension(Dimension.Custom1, parameter.Key);
                SetCustomDimension(Dimension.Custom2, parameter.Value);
            }

            if (newParameter != null)
            {
                SetCustomDimension(Dimension.Custom3, newParameter.Key);
                SetCustomDimension(Dimension.Custom4, newParameter.Value);
            }
        }
    }
}
