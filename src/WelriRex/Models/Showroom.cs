/*
 * Showroom model with its customer and thumbnail, plus JSON envelope wrappers: one showroom under
 * Showroom, lists under Showrooms or ShowroomAdmissions. Each FromJson deserializes with
 * Newtonsoft defaults, so absent properties keep their default values and malformed JSON throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriRex.Models
{
    public class Showroom
    {
        public long Id { get; set; }
        public string CustomerId { get; set; }
        public Customer Customer { get; set; }
        public long ThumbId { get; set; }
        public ImageFile Thumb { get; set; }
        public string Name { get; set; }
        public bool Public { get; set; }
        public bool Premium { get; set; }
        public DateTime Updated { get; set; }
    }

    public class SingleShowroom
    {
        public Showroom Showroom { get; set; }

        public static SingleShowroom FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleShowroom>(json);
        }
    }

    public class MultipleShowrooms
    {
        public List<Showroom> Showrooms { get; set; }

        /// <summary>
        /// A reply without a Showrooms property leaves the list null, not empty.
        /// </summary>
        public static MultipleShowrooms FromJson(string json)
        {
            return JsonConvert.DeserializeObject<MultipleShowrooms>(json);
        }
    }

    public class MultipleShowroomAdmissions
    {
        public List<ShowroomAdmission> ShowroomAdmissions { get; set; }

        public static MultipleShowroomAdmissions FromJson(string json)
        {
            return JsonConvert.DeserializeObject<MultipleShowroomAdmissions>(json);
        }
    }
}
