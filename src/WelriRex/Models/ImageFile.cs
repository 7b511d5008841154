/*
 * Image asset type with no members beyond those of Asset.
 */
namespace WelriRex.Models
{
    public class ImageFile : Asset
    {
    }
}
