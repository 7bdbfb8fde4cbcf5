/*
 * Holds a push message's title, content and type, all set together through the single constructor.
 */
using System;

namespace telrizo.FOMO.Core.DTO
{
    public class FOMOPushData
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public FOMOPushTypes Type { get; set; }
        public FOMOPushData(string title, string content, FOMOPushTypes type)
        {
            Title = title;
            Content = content;
            Type = type;
        }
    }
}
