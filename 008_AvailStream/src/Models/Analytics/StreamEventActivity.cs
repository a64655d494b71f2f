/*
 * An analytics activity that records which stream server and definition an event belongs to, plus
 * an optional custom value. When SetCustomDimensions runs, it adds these to the base dimensions as
 * custom dimensions 10 to 14.
 */
using AVAIL.Infrastructure.Analytics.Enums;
using Avail.Stream.Infrastructure.Interfaces.Analytics;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models.Analytics;
using System;
using AVAIL.Infrastructure;

namespace Avail.Stream.Models.Analytics
{
    /// <summary>
    /// The backing fields are plain holders; nothing is sent until SetCustomDimensions is called.
    /// </summary>
    public class StreamEventActivity : AvailEventActivity, IStreamEventActivity
    {
        private IStreamServer mStreamServer;
        private IStreamDefinition mStreamDefinition;
        private string mStreamCustom;

        public IStreamServer StreamServer
        {
            get => mStreamServer;
            set => mStreamServer = value;
        }

        public IStreamDefinition StreamDefinition
        {
            get => mStreamDefinition;
            set => mStreamDefinition = value;
        }

        public string StreamCustom
        {
            get => mStreamCustom;
            set => mStreamCustom = value;
        }

        /// <summary>
        /// Value defaults to 1. SourceApplication is set after the base constructor, so every
        /// instance is tagged as Stream.
        /// </summary>
        public StreamEventActivity(string action, string category, string label = null, int? value = 1) : 
            base(action, category, label, value)
        {
            SourceApplication = "Stream";
        }

        public override void SetCustomDimensions()
        { 
            // The base dimensions are set first, and the stream dimensions are added after them.
            base.SetCustomDimensions();
            SetCustomDimension(this.StreamServer, this.StreamDefinition, StreamCustom);
        }

        /// <summary>
        /// The server fills dimensions 10 (id) and 12 (name), the definition fills 11 (id) and 13
        /// (name), and the custom text fills 14. A null server or definition skips its pair.
        /// </summary>
        public void SetCustomDimension(IStreamServer streamServer, IStreamDefinition streamDefinition, string streamCustom = null)
        {
            if (streamServer != null)
            {
                SetCustomDimension(Dimension.Dimension10, streamServer.Id.ToString());
                SetCustomDimension(Dimension.Dimension12, streamServer.Name);
            }

            if (streamDefinition != null)
            {
                SetCustomDimension(Dimension.Dimension11, streamDefinition.Id.ToString());
                SetCustomDimension(Dimension.Dimension13, streamDefinition.Name);
            }

            // A null or empty custom value sets no dimension.
            if (!String.IsNullOrEmpty(streamCustom))
            {
                SetCustomDimension(Dimension.Dimension14, streamCustom);
            }
        }


    }
}
