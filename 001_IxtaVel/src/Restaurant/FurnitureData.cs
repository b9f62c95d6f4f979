/*
 * Plain holder pairing a furniture item's owned count with an availability flag.
 */
namespace Restaurant
{
    public class FurnitureData
    {
        // 個数
        public uint num;

        public bool available;
    }
}
