/*
 * Gives two sheet kinds fixed uint codes: quest names 0, quest explanations 1.
 */
namespace TextRes05 {
    public enum SHEET : uint {
        QUEST_NAME = 0x00u,
        QUEST_EXPLANATION = 0x01u,
    }
}
