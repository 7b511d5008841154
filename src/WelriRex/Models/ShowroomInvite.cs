/*
 * Model of an invitation to a showroom for an email address, with JSON envelope wrappers for one
 * invite and for a list.
 */
using System;
using Newtonsoft.Json;

namespace WelriRex.Models
{
    public class ShowroomInvite
    {
        public long Id { get; set; }
        public long ShowroomId { get; set; }
        public Showroom Showroom { get; set; }
        public string Email { get; set; }
        public DateTime Created { get; set; }
    }

    public class SingleShowroomInvite
    {
        public ShowroomInvite ShowroomInvite { get; set; }

        public static SingleShowroomInvite FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleShowroomInvite>(json);
        }
    }

    public class MultipleShowroomInvites
    {
        public System.Collections.Generic.List<ShowroomInvite> ShowroomInvites { get; set; }

        /// <summary>
        /// The JSON text null gives a null wrapper, and a reply without ShowroomInvites leaves the
        /// list null.
        /// </summary>
        public static MultipleShowroomInvites FromJson(string json)
        {
            return JsonConvert.DeserializeObject<MultipleShowroomInvites>(json);
        }
    }
}
