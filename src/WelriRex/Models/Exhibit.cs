/*
 * Exhibit model with its showroom, thumbnail and files, plus wrappers that read the JSON envelopes
 * the API returns: one exhibit under an Exhibit property, a list under Exhibits. Missing
 * properties keep their defaults, and malformed JSON throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using WelriRex.Chats;

namespace WelriRex.Models
{
    public class Exhibit : IChatObject
    {
        public long Id { get; set; }
        public long ShowroomId { get; set; }
        public Showroom Showroom { get; set; }
        public long ThumbId { get; set; }
        public ImageFile Thumb { get; set; }
        public List<ExhibitFile> ExhibitFiles { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
        public bool Public { get; set; }
        public DateTime Created { get; set; }

        /// <summary>
        /// Prefixes the numeric id, so Id 42 gives "exhibit42". With a guest whose id is "a1",
        /// ExhibitGuestChat names the room "exhibit42guesta1".
        /// </summary>
        public string AssembleChatId()
        {
            return "exhibit" + Id;
        }
    }

    public class SingleExhibit
    {
        public Exhibit Exhibit { get; set; }

        public static SingleExhibit FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleExhibit>(json);
        }
    }

    public class MultipleExhibits
    {
        public List<Exhibit> Exhibits { get; set; }

        public static MultipleExhibits FromJson(string json)
        {
            return JsonConvert.DeserializeObject<MultipleExhibits>(json);
        }
    }
}
