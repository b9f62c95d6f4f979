/*
 * Groups a layout count with arrays of flags, names and ResGetLayoutData results.
 */
using UnityEngine;

namespace IxtaVel
{
	public class ResGetLayoutDataSaveLoad
	{
        public int                  iLayoutUserUseNum;
        public bool[]               isLayoutData;
        public string[]             layoutName;
        public ResGetLayoutData[]   layoutData;
    }
}
