/*
 * Describes customers with CustomerInfo and spawns, tracks and removes their characters under the
 * "Characters" object. Initialize must run before any Create call, because the create methods use
 * the layout and the root it stores. Ordinary and sitting customers go into one list. When one
 * leaves through PutCustomerOutFloor, the idol, friend, stage-boss or theme-boss systems are told
 * before its object is destroyed. The single visitor customer is kept out of that list; two flags
 * track it from arrival to departure, and a FIFO queue holds customers waiting for their turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ThemeCooking;

namespace Restaurant
{
	public class CustomerInfo
	{
		public CUSTOMER_TYPE type;
        public int idolId;
        public uint playerId;
		public uint bossId;
		public int cost;
		public int eventId;
		public bool bonus;
        public bool pop_icon;
        public uint challengeQuestId;

        public uint oldStageId;
        public uint currentStageId;
        public float stageLerpT;

		public bool IsIdol
		{
			get{ return HasFlag(type, CUSTOMER_TYPE.IDOL); }
		}
		public bool IsBoss
		{
			get{ return HasFlag(type, CUSTOMER_TYPE.BOSS); }
		}
		public bool IsThemeCookingBoss
		{
			get{ return HasFlag(type, CUSTOMER_TYPE.THEME_COOKING_BOSS); }
		}

        /// <summary>
        /// Tests a bit mask, so a combined type such as IDOL|BOSS makes both IsIdol and IsBoss
        /// true. A flag whose value is 0 tests true for every type.
        /// </summary>
        static bool HasFlag(System.Enum self, System.Enum flag)
        {
            return (System.Convert.ToInt32(self) & System.Convert.ToInt32(flag)) == System.Convert.ToInt32(flag);
        }
    }

	public class CustomerManager
	{
        private FloorMaster floorMaster;
        private FloorLayout floorLayout;
        private GameObject characterRoot;
        List<CustomerBase> m_customer_list = new List<CustomerBase>();
        Queue<CustomerBehaviour> m_turnWaitingCustomers = new Queue<CustomerBehaviour>();
        private bool m_staying_visitor;
        private bool m_left_visitor;

        public FloorLayout FloorLayout { get { return floorLayout; } }
        public FloorMaster FloorMaster { get { return floorMaster; } }
        public bool IsStayingVisitor { get { return m_staying_visitor; } }
        public bool IsLeftVisitor { get { return m_left_visitor; } }

        /// <summary>
        /// Objects are destroyed without going through PutCustomerOutFloor, so no leave
        /// notifications are sent. The visitor is marked as gone.
        /// </summary>
        public void ClearAllCustomers()
        {
            m_turnWaitingCustomers.Clear();
            m_customer_list.ForEach(customer => GameObject.Destroy(customer.gameObject));
            m_customer_list.Clear();
            m_staying_visitor = false;
            m_left_visitor = true;
        }
        public int NumCustomers { get { return m_customer_list.Count; } }
        public IEnumerable<CustomerBase> Customers { get { return m_customer_list; } }


        CustomerBase FindCustomer(System.Predicate<CustomerBase> match)
        {
            return m_customer_list.Find(match);
        }
        private CustomerBehaviour FindPlayerCustomer(uint playerID)
        {
            return FindCustomer(cb => cb.IsPlayer && cb.PlayerID == playerID);
        }
        public bool IsIdolComing(int idol_id)
        {
            foreach (var customer in m_customer_list)
            {
                var customerInfo = customer.CustomerInfo;
                if (customerInfo == null)
                {
                    DebugUtil.LogError("CustomerInfo == null");
                    continue;
                }
                else if (customerInfo.type == CUSTOMER_TYPE.IDOL && customerInfo.idolId == idol_id)
                {
                    return true;
                }
            }
            return false;
        }
        public void Initialize(FloorMaster floorMaster, FloorLayout floorLayout)
        {
            this.floorMaster = floorMaster;
            this.floorLayout = floorLayout;
            characterRoot = GameObject.Find("Characters");
        }
		public GameObject CreateCustomer(CustomerInfo customerInfo)
		{
            // Only one character per player id may be present. The check covers existing customers
            // whose IsPlayer is true.
            if (customerInfo.type == CUSTOMER_TYPE.PLAYER || customerInfo.type == CUSTOMER_TYPE.FRIEND) {
                // フレンドとプレイヤー客の重複を防ぐ.
                if (FindPlayerCustomer(customerInfo.playerId) != null) {
                    return null;
                }
            }

            var character = Character.CreateCustomer(customerInfo);
            if (character == null) {
                // 見つからなかった
                return null;
            }
            character.PopNameVisibility = false;

            // オブジェクトの階層を作成してレイアウト座標をセット.
            var obj = character.gameObject;
            obj.transform.parent = characterRoot.transform;
            // New customers appear at the layout's outdoor spot and are added to the tracked list.
            obj.transform.localPosition = floorLayout.GetOutdoorPos();
            var customer = Customer.AddComponent(obj, this, customerInfo);
            m_customer_list.Add(customer);

            return obj;
        }

        /// <summary>
        /// No duplicate check is made and no position is set here.
        /// </summary>
        public GameObject CreateSittingCustomer(CustomerInfo customerInfo)
        {
            var character = Character.CreateCustomer(customerInfo);
            if (character == null) {
                return null;
            }

            // オブジェクトの階層を作成してレイアウト座標をセット.
            var obj = character.gameObject;
            obj.transform.parent = characterRoot.transform;

            var customer = SittingCustomer.AddComponent(obj, this, customerInfo);
            m_customer_list.Add(customer);
            return obj;
        }
        public GameObject CreateVisitorCustomer()
        {
            // The visitor uses the heroine model and is not put in m_customer_list. Resetting both
            // flags marks it as arriving.
            var character = Character.CreateHeroine();

            // オブジェクトの階層を作成してレイアウト座標をセット.
            var obj = character.gameObject;
            obj.transform.parent = characterRoot.transform;
            obj.transform.localPosition = floorLayout.GetOutdoorPos();

            VisitorCustomer.AddComponent(obj, this);

            m_staying_visitor = false;
            m_left_visitor = false;

            return obj;
        }
        public void PutCustomerOutFloor(CustomerBase customer)
        {
            // アイドルで且つ店舗来訪アイテムが有効だったら、不在アイドルステータスを追加する.
            var customerInfo = customer.CustomerInfo;
            // IsIdol tests the bit, while FRIEND needs an exact type match.
            if (customerInfo.IsIdol)
            {
                var generator = CharacterGenerator.Instance;
                if (generator != null)
                {
                    generator.LeaveIdol(customerInfo.idolId);
                }
            }
            else if(customerInfo.type == CUSTOMER_TYPE.FRIEND)
            {
                var generator = CharacterGenerator.Instance;
                if (generator != null)
                {
                    generator.LeaveFriend(customerInfo.playerId);
                }
            }

            // ボスで且つステージ挑戦状態だったら、ステージ挑戦状態を解除する.
            if (customerInfo.IsBoss && RestaurantManager.Instance.IsBossMode)
			{
				RestaurantManager.Instance.StageManager.Boss_OnLeaveBoss(customerInfo);
			}
            if (customerInfo.IsThemeCookingBoss && ThemeCookingManager.Instance.IsAvailableThemeCooking())
            {
                ThemeCookingManager.Instance.LeaveBoss(customerInfo.bossId);
            }

            // Removal from the list comes after the notifications; the object is then destroyed.
            m_customer_list.Remove(customer);
            GameObject.Destroy(customer.gameObject);
        }
        public void ShowPopUpOnFriendComing()
		{
			RestaurantWork.ShopUserData friendData = RestaurantWork.Instance.OthersUserData;
			if (friendData != null)
			{
				string text = friendData.welcome_comment;
                // Needs floorMaster.FriendChefGO to carry a ScareclowBehaviour, or this line
                // throws.
                floorMaster.FriendChefGO.GetComponent<ScareclowBehaviour>().PopText(text, 3.0f);
			}
		}
        public SeatInfo PutVisitorIntoFloor(CustomerBehaviour customer, MapSystem.Furniture door)
        {
            // Picks a vacant seat reachable from the given door. When there is none, the visitor
            // is marked as left without ever staying.
            var seatInfo = floorMaster.GetVacantSeats(door).RandomElementOrDefault();
            if (seatInfo == null)
            {
                // 空席はない
                m_left_visitor = true;
                return null;
            }

            // The seat is reserved for this customer before the visitor counts as staying.
            floorMaster.ReserveSeat(seatInfo, customer);
            m_staying_visitor = true;
            return seatInfo;
        }
        public void PutVisitorOutFloor(CustomerBehaviour customer)
        {
            m_staying_visitor = false;
            m_left_visitor = true;
            GameObject.Destroy(customer.gameObject);
        }

        /// <summary>
        /// Queue.Peek and Dequeue throw InvalidOperationException when the queue is empty.
        /// </summary>
        public CustomerBehaviour FrontOfTurnWaitingCustomers { get { return m_turnWaitingCustomers.Peek(); } }
        public void EnqueueTurnWaitingCustomer(CustomerBehaviour customer) { m_turnWaitingCustomers.Enqueue(customer); }
        public void DequeueTurnWaitingCustomer() { m_turnWaitingCustomers.Dequeue(); }
        public IEnumerable<CustomerBehaviour> TurnWaitingCustomers { get { return m_turnWaitingCustomers; } }
    }
} // end namespace Restaurant
