/*
 * Holds a BGM entry and orders entries by id, comparing against another BGMInfo or a boxed int id.
 */
using System;

namespace Restaurant
{
    public class BGMInfo : IComparable
    {
        public int id;
        public string label;
        public int group_id;
        public int idol_id;

        public int CompareTo(object obj)
        {
            if (obj is BGMInfo)
            {
                // Returns the id difference: ids 7 and 3 give 4, so this entry sorts after.
                return this.id - (obj as BGMInfo).id;
            }
            else
            {
                return this.id - (int)obj;
            }
        }
    }
}
