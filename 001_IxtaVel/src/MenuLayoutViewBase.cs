/*
 * Base for menu layout views that holds a support-info on/off flag, a sort type, and empty virtual
 * hooks that subclasses override to show tabs and body, hide, and re-sort. The change-info button
 * starts hidden on Awake and appears only when ShowChangeInfoBtn(true) is called; each tap on it
 * flips the flag that IsShowSupportInfo reports and plays a touch sound. Four nested comparers
 * order FurnitureInfo lists in different ways: by the full set of catalog keys, by get_time, by
 * the num of each id's FurnitureData, or by genre alone.
 */
using UnityEngine;
using System.Collections.Generic;
using Restaurant;

public class MenuLayoutViewBase : ViewBase
{
    [SerializeField] protected GameObject m_objChangeInfoButton;
    protected bool m_isShowSupportInfo;

    public MenuLayoutSortSelectView.SORT_TYPE SortType {get;set;}

    public void Awake()
    {
        // Hidden at startup, so a subclass must call ShowChangeInfoBtn(true) for the button to be
        // reachable.
        m_objChangeInfoButton.SetActive(false);
    }

    public void ShowChangeInfoBtn(bool isShow)
    {
        m_objChangeInfoButton.SetActive(isShow);
    }

    public bool IsShowSupportInfo()
    {
        return m_isShowSupportInfo;
    }

    public void OnTappedChangeInfoBtn()
    {
        // Only the flag changes here; nothing in this class redraws, so the new state appears only
        // where IsShowSupportInfo is read.
        m_isShowSupportInfo = !m_isShowSupportInfo;
        Sound.PlaySe("SE_SYS_TOUCH");
    }

    public virtual void ShowTab(){}
    public virtual void ShowBody(){}
    public virtual void Hide(){}

    public virtual void ChangeSortType(){}

    public virtual int LastSelectedFurnitureID {get;set;}

    protected class CompareByDefault : IComparer<FurnitureInfo>
    {
        #region IComparer<FurnitureInfo> メンバ
        /// <summary>
        /// Ascending order by genre, then sub_genre, category, sub_category and id, returning 0
        /// only when all five match. Example: A with genre 1 and sub_genre 5 against B with genre 1
        /// and sub_genre 2 ties on genre, then 5 &gt; 2 returns 1, so B sorts first.
        /// </summary>
        public int Compare(FurnitureInfo infoA, FurnitureInfo infoB)
        {
            if (infoA.genre < infoB.genre)
            {
                return -1;
            }
            else if (infoA.genre > infoB.genre)
            {
                return 1;
            }

            if (infoA.sub_genre < infoB.sub_genre)
            {
                return -1;
            }
            else if (infoA.sub_genre > infoB.sub_genre)
            {
                return 1;
            }

            if (infoA.category < infoB.category)
            {
                return -1;
            }
            else if (infoA.category > infoB.category)
            {
                return 1;
            }

            if (infoA.sub_category < infoB.sub_category)
            {
                return -1;
            }
            else if (infoA.sub_category > infoB.sub_category)
            {
                return 1;
            }

            if (infoA.id < infoB.id)
            {
                return -1;
            }
            else if (infoA.id > infoB.id)
            {
                return 1;
            }

            return 0;
        }
        #endregion
    }

    protected class CompareByGetTime : IComparer<FurnitureInfo>
    {
        #region IComparer<FurnitureInfo> メンバ
        public int Compare(FurnitureInfo infoA, FurnitureInfo infoB)
        {
            // A zero get_time sorts after every nonzero value, and two zeros count as equal.
            if (infoA.get_time == 0 && infoB.get_time == 0)
            {
                return 0;
            }
            else if (infoA.get_time == 0)
            {
                return 1;
            }
            else if (infoB.get_time == 0)
            {
                return -1;
            }

            // Nonzero values sort in descending order: 200 against 100 returns -1, so the larger
            // get_time comes first.
            if (infoA.get_time < infoB.get_time)
            {
                return 1;
            }
            else if (infoA.get_time > infoB.get_time)
            {
                return -1;
            }

            return 0;
        }
        #endregion
    }

    protected class CompareByPossesionNum : IComparer<FurnitureInfo>
    {
        #region IComparer<FurnitureInfo> メンバ
        public int Compare(FurnitureInfo infoA, FurnitureInfo infoB)
        {
            // The RestaurantWork singleton is queried for both ids on every comparison, not once
            // per sort.
            FurnitureData dataA = RestaurantWork.Instance.GetFurnitureData(infoA.id);
            FurnitureData dataB = RestaurantWork.Instance.GetFurnitureData(infoB.id);
            // If either id has no data, the pair counts as equal.
            if (dataA == null || dataB == null)
            {
                return 0;
            }

            // Descending by num: 3 against 7 returns 1, so the item with 7 comes first.
            if (dataA.num < dataB.num)
            {
                return 1;
            }
            else if (dataA.num > dataB.num)
            {
                return -1;
            }

            return 0;
        }
        #endregion
    }

    protected class CompareByGenre : IComparer<FurnitureInfo>
    {
        #region IComparer<FurnitureInfo> メンバ
        public int Compare(FurnitureInfo infoA, FurnitureInfo infoB)
        {
            // Ascending genre, with ties broken only by id; sub_genre, category and sub_category
            // are ignored here.
            if(infoA.genre > infoB.genre)
            {
                return 1;
            }
            else if(infoA.genre < infoB.genre)
            {
                return -1;
            }

            if(infoA.id > infoB.id)
            {
                return 1;
            }
            else if(infoA.id < infoB.id)
            {
                return -1;
            }

            return 0;
        }
        #endregion
    }
}
