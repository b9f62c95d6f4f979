/*
 * Pairs a furniture genre with a point total and orders by descending points, so sorting a list
 * puts the highest points first.
 */
using System;
using UnityEngine;

namespace Restaurant
{
    public class FurnitureGenreRankingInfo : IComparable
    {
        public FURNITURE_GENRE genre;

        public int point;

        public FurnitureGenreRankingInfo(FURNITURE_GENRE genre, int point)
        {
            this.genre = genre;
            this.point = point;
        }

        public int CompareTo(object obj)
        {
            FurnitureGenreRankingInfo target = obj as FurnitureGenreRankingInfo;
            if (target == null)
            {
                // A null or non-matching object gets 1, which places this instance after it.
                return 1;
            }
            // Subtracts in reverse order. With this at 10 and target at 30 the result is 20, so
            // this sorts after target.
            return (target.point - point);
        }

    }
}
