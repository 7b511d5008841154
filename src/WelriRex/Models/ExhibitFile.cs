/*
 * Exhibit file model, an Asset linked to its exhibit by ExhibitId. Its wrappers read one file from
 * an ExhibitFile property or a list from ExhibitFiles.
 */
using Newtonsoft.Json;

namespace WelriRex.Models
{
    public class ExhibitFile : Asset
    {
        public long ExhibitId { get; set; }
    }

    public class SingleExhibitFile
    {
        public ExhibitFile ExhibitFile { get; set; }

        public static SingleExhibitFile FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SingleExhibitFile>(json);
        }
    }

    public class MultipleExhibitFiles
    {
        public System.Collections.Generic.List<ExhibitFile> ExhibitFiles { get; set; }

        public static MultipleExhibitFiles FromJson(string json)
        {
            return JsonConvert.DeserializeObject<MultipleExhibitFiles>(json);
        }
    }
}
