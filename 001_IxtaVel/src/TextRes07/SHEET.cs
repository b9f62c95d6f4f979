#if (ENABLE_TEXTRES_IN_LOCAL && UNITY_EDITOR)
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using TextRes;
#endif

namespace TextRes07
{
    public enum SHEET : uint
    {
        STAGE_NAME = 0U,
        STAGE_EXPLANATION = 1U,
    }
}
