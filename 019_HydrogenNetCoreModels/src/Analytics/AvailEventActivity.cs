/*
 * Turns an analytics event into custom dimensions taken from the AVAIL objects attached to it.
 * Callers assign any of the seven properties, and SetCustomDimensions then writes the base
 * dimensions before passing each property to a type-specific overload. Each overload skips null
 * input and writes two dimension slots, so an event with only a Channel set fills just EntityId
 * and EntityTitle. Several objects share slots: Channel and Palette both use EntityId and
 * EntityTitle, ChannelGroup and Parameter use TargetValue and TargetTitle, and AddinApplication
 * and NewParameter use SecondaryEntityId and SecondaryEntityValue.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Analytics.Enums;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;

namespace Hydrogen.Net.Core.Models.Analytics
{
    public class AvailEventActivity : EventActivityBase, IAvailEventActivity
    {
        /// <summary>
        /// Backing fields for the virtual properties below; each is null until a caller assigns it,
        /// and a null value means its dimensions are not written.
        /// </summary>
        private IChannel mChannel;
        private ChannelGroup mChannelGroup;
        private AddinApplication mAddinApplication;
        private IContent mContent;
        private IParameter mParameter;
        private IParameter mNewParameter;

        private Palette _palette;

        public virtual IChannel Channel
        {
            get
            {
                return mChannel;
            }

            set
            {
                mChannel = value;
            }
        }

        public virtual ChannelGroup ChannelGroup
        {
            get
            {
                return mChannelGroup;
            }

            set
            {
                mChannelGroup = value;
            }
        }

        public virtual AddinApplication AddinApplication
        {
            get
            {
                return mAddinApplication;
            }

            set
            {
                mAddinApplication = value;
            }
        }

        public virtual IContent Content
        {
            get
            {
                return mContent;
            }

            set
            {
                mContent = value;
            }
        }

        public virtual IParameter Parameter
        {
            get
            {
                return mParameter;
            }

            set
            {
                mParameter = value;
            }
        }

        public virtual IParameter NewParameter
        {
            get
            {
                return mNewParameter;
            }

            set
            {
                mNewParameter = value;
            }
        }

        public virtual Palette Palette
        {
            get
            {
                return _palette;
            }

            set
            {
                _palette = value;
            }
        }

        /// <summary>
        /// Action comes before category here, the reverse of the timed activity, and both go to the
        /// base unchanged; value defaults to 1. SourceApplication is set only after the base
        /// constructor has run.
        /// </summary>
        public AvailEventActivity(string action, string category, string label = null, int? value = 1) : base(action, category, label, value)
        {
            SourceApplication = "AVAIL";
        }

        public override void SetCustomDimensions()
        {
            // Base dimensions go first. Among objects that share a slot, the one called later is
            // written last: Palette after Channel, Parameter after ChannelGroup, and the pair call
            // after AddinApplication.
            base.SetCustomDimensions();

            SetCustomDimension(Channel);
            SetCustomDimension(ChannelGroup);
            SetCustomDimension(AddinApplication);
            SetCustomDimension(Content);
            SetCustomDimension(Parameter);
            // Writes Parameter's key and value again, then adds NewParameter's key and value in
            // the secondary entity slots.
            SetCustomDimension(Parameter, NewParameter);
            SetCustomDimension(Palette);


        }

        public void SetCustomDimension(Palette palette)
        {
            if (palette != null)
            {
                // Id is turned into a string; Name is passed as it is, so a null Name is handed on
                // as null.
                SetCustomDimension(Dimension.EntityId, palette.Id.ToString());
                SetCustomDimension(Dimension.EntityTitle, palette.Name);
            }
        }

        public void SetCustomDimension(IChannel channel)
        {
            if (channel != null)
            {
                SetCustomDimension(Dimension.EntityId, channel.Id.ToString());
                SetCustomDimension(Dimension.EntityTitle, channel.Name);
            }
        }

        public void SetCustomDimension(ChannelGroup channelGroup)
        {
            if (channelGroup != null)
            {

                SetCustomDimension(Dimension.TargetValue, channelGroup.Id.ToString());
                // Here Name goes through ToString, so a null Name throws NullReferenceException,
                // unlike in the channel overload.
                SetCustomDimension(Dimension.TargetTitle, channelGroup.Name.ToString());          
            }
        }

        public void SetCustomDimension(AddinApplication addinApplication)
        {
            if (addinApplication != null)
            {
                SetCustomDimension(Dimension.SecondaryEntityId, addinApplication.Id.ToString());
                SetCustomDimension(Dimension.SecondaryEntityValue, addinApplication.Title.ToString());
            }
        }

        public void SetCustomDimension(IContent content)
        {
            if (content != null)
            {
                // The content's Title goes to EntityContext rather than EntityTitle, and its Id
                // goes to ContentId.
                SetCustomDimension(Dimension.EntityContext, content.Title.ToString());
                SetCustomDimension(Dimension.ContentId, content.Id.ToString());

            }
        }

        public void SetCustomDimension(IParameter parameter)
        {
            if(parameter != null)
            {
                SetCustomDimension(Dimension.TargetValue, parameter.Key);
                SetCustomDimension(Dimension.TargetTitle, parameter.Value);
            }
        }

        /// <summary>
        /// The two parameters are handled independently. For example, a null old parameter with a
        /// new one set writes only SecondaryEntityId and SecondaryEntityValue.
        /// </summary>
        public void SetCustomDimension(IParameter parameter, IParameter newParameter)
        {
            if (parameter != null)
            {
                SetCustomDimension(Dimension.TargetValue, parameter.Key);
                SetCustomDimension(Dimension.TargetTitle, parameter.Value);
            }

            if (newParameter != null)
            {
                SetCustomDimension(Dimension.SecondaryEntityId, newParameter.Key);
                SetCustomDimension(Dimension.SecondaryEntityValue, newParameter.Value);
            }

        }       

    }
}
