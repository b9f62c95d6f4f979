/// <summary>
/// Reports whether the restaurant is ready to run, as three separate statuses: one for cooks, one
/// for the serving table and one for customer seats. NoProblem means that area needs no attention,
/// and each other member names what blocks it.
/// </summary>
public class RestaurantAvailableInfo
{
    /// <summary>
    /// コック対象
    /// </summary>
    public enum CookerStatus
    {
        NoProblem,
        /// <summary>レストラン内に誰もいない</summary>
        Nothing,
        /// <summary>レストラン内の料理人が不足で全て使用出来ない</summary>
        CannotUseAll,
        /// <summary>料理中の設備がない</summary>
        NotSetCookingStove,
        /// <summary>用意台のイベントがセットされていない</summary>
        NotSetCounter,
        CannotUseSomething,
    }

    /// <summary>
    /// 客の席対象
    /// </summary>
    public enum CustomerSeatStatus
    {
        NoProblem,
        /// <summary>レストラン内に誰も使用する者がいない</summary>
        Nothing,
        /// <summary>レストラン内に席に誰も座れない</summary>
        CannotUseAll,
        /// <summary>レストラン内にペアの席に誰も座れない</summary>
        CannotUseAllPair,
        /// <summary>一部の席に人が座れない</summary>
        CannotUseSomething,
        /// <summary>一部のペアの席が使えない</summary>
        CannotUsePair,
    }

    /// <summary>
    /// 提供台対象
    /// </summary>
    public enum ServingTableStatus
    {
        NoProblem,
        /// <summary>レストラン内に誰もいない</summary>
        Nothing,
    }

    /// <summary>
    /// A new instance starts with every status at NoProblem, because NoProblem is the zero-valued
    /// first member of each enum.
    /// </summary>
    public CookerStatus cooker_status;
    public ServingTableStatus serving_table_status;
    public CustomerSeatStatus customer_seat_status;
}
