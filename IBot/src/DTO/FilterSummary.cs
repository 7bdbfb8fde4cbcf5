/*
 * Holds one filter's result for one pair: its score per interval and the shortest interval with a
 * positive score, or the longest requested interval when none is positive.
 */
using System.Collections.Generic;
using IBot.Data;
using System.Runtime.Serialization;
using ProtoBuf;

namespace IBot.DTO
{
    [ProtoContract]
    [DataContract]
    public class FilterSummary
    {
        [DataMember, ProtoMember(1)] public Dictionary<Monitorable, float> Points { get; set; }
        [DataMember, ProtoMember(2)] public Monitorable HighestSatisfiedInterval { get; set; }
    }
}
