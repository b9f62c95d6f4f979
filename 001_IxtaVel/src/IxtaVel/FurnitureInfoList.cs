/*
 * Holds a count and an array of restaurant furniture info records.
 */
namespace IxtaVel
{
    public class FurnitureInfoList
    {
        public int nums;

        public Restaurant.FurnitureInfo[] infos;
    }
}
