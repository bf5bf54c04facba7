/*
 * A property bag for one graph point: a value with timestamps, message and comment text, unit and
 * type labels, and display colour and size. It holds no logic, and every property is a plain
 * auto-property that callers set.
 */
using System;
using Common.Xamarin;
using Common.Xamarin.Device;
using DeviceCloud.Domain;
using BridaRa.Helper;
using Xamarin.Forms;

namespace BridaRa.Graphs
{
    /// <summary>
    /// class GraphDataModel
    /// </summary>
    public class GraphDataModel
    {

        public DateTime EntryDateTime { get; set; }
        public double Data { get; set; }
        public string Message { get; set; }
        public DateTime timestamp { get; set; }
        public string SFMessage { get; set; }
        public string Comment { get; set; }
        public string CommentTimeStamp { get; set; }
        public string DataType { get; set; }
        public string UnitLabel { get; set; }
        public string Hour { get; set; }
        public Color PointColor { get; set; }
        public string Size { get; set; }


    }
}
