/*
 * Declares an enumeration whose two members are the unsigned values zero and one.
 */
namespace TextRes02
{
    public enum SHEET
		: uint
    {  
        INTERIOR_NAME                           =   0U,
        INTERIOR_EXPLANATION                    =   1U,
    };
}
