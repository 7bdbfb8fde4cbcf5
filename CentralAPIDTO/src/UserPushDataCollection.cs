/*
 * Groups push notifications as arrays of PushData keyed by a long, exposed under the fixed
 * DataName "central.push_data_collection"; each PushData holds a user ID, title, content and data
 * content.
 */
using PelneVan.Core;
using System;
using System.Collections.Generic;

namespace Central_API.DTO
{
    public class UserPushDataCollection : INetworkData
    {
        public string DataName
        {
            get { return "central.push_data_collection"; }
        }

        /// <summary>
        /// Nothing ties each key to the UserID of the PushData entries under it.
        /// </summary>
        public Dictionary<long, PushData[]> Datas { get; set; }
    }

    public class PushData
    {
        public long UserID { get; set; }
        public String Title { get; set; }
        public String Content { get; set; }
        public String DataContent { get; set; }

        public PushData(long userID, string title, string content, string dataContent)
        {
            this.UserID = userID;
            this.Title = title;
            this.Content = content;
            this.DataContent = dataContent;
        }
    }
}
