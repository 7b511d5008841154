/*
 * Declares an empty LocationService class with no members at all.
 */
namespace DorriVia.Utils
{
	public class LocationService
	{

	}
}
