/*
 * Implements the restaurant customer as a Unity component driven by a state machine. The static
 * AddComponent factory picks a subclass from CustomerInfo flags and then calls Initialize.
 * Base-class hooks then carry each customer through entering, posing, and either walking to a
 * seat, queueing at a waiting spot or leaving. At the table it waits for food, eats with timed
 * events, may order combo dishes, is rated, pays and walks out. The recipes list and
 * totalDeliciousness hold the dishes and score for the current visit, and InitializeCombo clears
 * them. remainingCombos caps extra orders, and eatingSequenceFinished stops results from being
 * reported twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxtaVel;
using MapSystem;
using ThemeCooking;

namespace Restaurant
{
    public class Customer : CustomerBase
    {
        //--------------------------------------------------
        // 生成
        //--------------------------------------------------
        #region Param
        // NPCが　「テーマクッキングイベント開催期間＆「アイドル跡継ぎイベント開催期間、1週目における「委託料」以外の料理」　以外を食べた時、NPCの美味しさ加減に加算する値
        public const float NON_THEME_RECIPE_ADD_DELICIOUS_NPC = 1.0f;
        public const float NON_THEME_RECIPE_ADD_DELICIOUS_IDOL = 1.0f;
        #endregion // Param

        /// <summary>
        /// Set once in Initialize through the virtual CreateRecipeChooser. ChooseRecipe calls
        /// Choose for the first dish and ChooseCombo for every later dish.
        /// </summary>
        private IRecipeChooser recipeChooser;
        /// <summary>
        /// Dishes eaten this visit, in serving order; the last entry is the current Recipe.
        /// AddRecipe appends to it, and ClearFoods empties it.
        /// </summary>
        protected List<RecipeInfo> recipes;
        /// <summary>
        /// Running score passed to FoodRater.ComputeSatisfaction. AddRecipe usually adds to it, and
        /// ClearFoods resets it to 0.
        /// </summary>
        private float totalDeliciousness;
        protected FoodRater foodRater;
        /// <summary>
        /// Extra dishes still allowed. OnEatFinished and OnWaitGainPointFinished each subtract one
        /// just before entering StartComboFoodState.
        /// </summary>
        private int remainingCombos;
        /// <summary>
        /// Map cell at the end of the path to this customer's place in the waiting line.
        /// ComputeDoorToTurnWaitingPositionPath compares other queued customers' cells with it so
        /// that two customers do not pick the same spot.
        /// </summary>
        protected IntVector2 turnWaitingPosition;
        /// <summary>
        /// Null until CreateSatisfactionBar runs, and set back to null by DestroySatisfactionBar
        /// when the customer stands up.
        /// </summary>
        protected SatisfactionGauge satisfactionBar;
        /// <summary>
        /// Set by RateOnWaitFoodTimeOver and OnEatingSequenceFinishedCommon.
        /// ForceFinishEatingSequence returns early when it is true, so results are not reported a
        /// second time.
        /// </summary>
        private bool eatingSequenceFinished;

        /// <summary>
        /// The boss flag is tested first, so a boss who is also an idol becomes IdolBossCustomer. A
        /// non-boss idol becomes FreeActionCustomer. The theme-cooking boss subclass is used only
        /// when the customer is neither boss nor idol, and everything else is a plain Customer.
        /// </summary>
        public static Customer AddComponent(GameObject go, CustomerManager manager, CustomerInfo customerInfo)
        {
            Customer customer;

            if (customerInfo.IsBoss)
            {
                if (customerInfo.IsIdol)
                {
                    customer = AddComponent<IdolBossCustomer>(go, manager);
                }
                else
                {
                    customer = AddComponent<BossCustomer>(go, manager);
                }
            }
            else if (customerInfo.IsIdol)
            {
				customer = AddComponent<FreeActionCustomer>(go, manager);
			} 
            else if (customerInfo.IsThemeCookingBoss) {
				customer = AddComponent<ThemeCookingBossCustomer>(go, manager);
			}
            else
            {
                customer = AddComponent<Customer>(go, manager);
            }

            // Initialize is virtual, so calling it after the component exists lets the subclass
            // override set up its own state.
            customer.Initialize(customerInfo);


            return customer;
        }


        /// <summary>
        /// Creates the per-visit objects. recipes must exist before anything reads Recipes or
        /// Recipe, and the chooser and speaker come from virtual hooks that subclasses can replace.
        /// </summary>
        protected virtual void Initialize(CustomerInfo customerInfo)
        {
            this.CustomerInfo = customerInfo;

            recipes = new List<RecipeInfo>();
            foodRater = new FoodRater(customerInfo);
            recipeChooser = CreateRecipeChooser();

            Speaker = CreateSpeaker();

            eatingSequenceFinished = false;
        }


        protected virtual IRecipeChooser CreateRecipeChooser()
        {
            return NormalRecipeChooser.Instance;
        }


        protected virtual CustomerSpeaker CreateSpeaker()
        {
            return OrdinaryCustomerSpeaker.Create(this);
        }


        protected CustomerSpeaker Speaker
        {
            get;
            set;
        }


        /// <summary>
        /// Only InitializeCombo calls this, so the dish history is reset once per visit, when
        /// OnReady runs.
        /// </summary>
        private void ClearFoods()
        {
            recipes.Clear();
            totalDeliciousness = 0.0f;
        }


        /// <summary>
        /// Recomputed on every read from the current total, so it always reflects the dishes added
        /// so far.
        /// </summary>
        private float Satisfaction 
        {
            get {
                return foodRater.ComputeSatisfaction(totalDeliciousness);
            }
        }


        /// <summary>
        /// 完食どうか
        /// </summary>
        private bool EntirelySatisfied {
            // True only when the rating is Excellent. Outside the player's own shop FoodRating is
            // always Excellent, so this is always true there.
            get {
                return this.FoodRating == FoodRating.Excellent;
            }
        }


        protected float TotalDeliciousness {
            get {
                return this.totalDeliciousness;
            }
        }



        /// <summary>
        /// Virtual. In someone else's shop the food is not rated and the result is fixed at
        /// Excellent; otherwise FoodRater maps Satisfaction to a rating band.
        /// </summary>
        protected virtual FoodRating FoodRating 
        {
            get {
                if (! RestaurantManager.Instance.IsMyShop)
                {
                    return FoodRating.Excellent;
                }

                return FoodRater.GetFoodRating(Satisfaction);
            }
        }


        private int NumCombos
        {
            get
            {
                // Counts dishes after the first: 3 dishes gives 2, and an empty list gives 0
                // instead of -1 because of the clamp.
                return Mathf.Max(0, recipes.Count - 1);
            }
        }


        private bool ShouldComboOccurs
        {
            get {
                // A combo is offered only while the customer is not yet fully satisfied and still
                // has combos left.
                return ! EntirelySatisfied && remainingCombos > 0;
            }
        }


        /// <summary>
        /// Called from OnReady with InitialRemainingCombos. That value is 0 in this class, so plain
        /// customers never order a combo unless a subclass overrides it.
        /// </summary>
        protected void InitializeCombo(int initialRemainingCombos)
        {
            ClearFoods();
            this.remainingCombos = initialRemainingCombos;
        }


        /// <summary>
        /// Recipe must not be empty here, because Linq Last throws on an empty list.
        /// </summary>
        protected float DeliciousnessAttenuation
        {
            get {
                int currentID = Recipe.id;

                // AddRecipe appends before reading this, so the count includes the current dish
                // and the -1 removes it. For example, the third serving of the same dish gives num
                // = 2, and with a coefficient of 0.8 the result is 0.64. With this class's
                // coefficient of 1 the result is always 1.
                int num = Recipes.Where(i => i.id == currentID).Count() - 1;
                return Mathf.Pow(DeliciousnessAttenuationCoeff, num);
            }
        }

        /// <summary>
        /// 美味しさ加減を計算するごとに適用する変動値
        /// </summary>
        private float DeliciousnessFluctuation
        {
            get
            {
                // Both parameters are in units of 1/10000: min 9000 and max 11000 give a factor
                // drawn between 0.9 and 1.1. A new value is drawn on every read, so each AddRecipe
                // gets its own random factor.
                int min = RestaurantWork.Instance.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_DELICIOUS_CHANGE_RATE_MIN);
                int max = RestaurantWork.Instance.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_DELICIOUS_CHANGE_RATE_MAX);

                return RandomUtil.NormallyDistributedRandomRange(min/ 10000.0f, max/ 10000.0f);
            }
        }


        private void AddRecipe(RecipeInfo recipe) 
        {
            // The dish is appended before the attenuation is read so that DeliciousnessAttenuation
            // can count it and Recipe points to it.
            this.recipes.Add(recipe);

            float attenuation = DeliciousnessAttenuation;

            // Attenuation and fluctuation are both read before the branch, so a random draw
            // happens even on paths that do not use it.
            float fluctuation = DeliciousnessFluctuation;

            // During a theme-cooking event, a dish that is not the theme recipe is scored by
            // customer kind. The theme-cooking boss gains nothing, an idol scores normally, and
            // any other customer's total is replaced by a fixed value.
            if (ThemeCookingManager.Instance.IsAvailableThemeCooking() &&
                !ThemeCookingManager.Instance.IsThemeRecipe(recipe))
            {
                if (this.CustomerInfo.IsThemeCookingBoss)
                {
                } 
                else if (this.CustomerInfo.IsIdol)
                {
                    float deliciousness = foodRater.ComputeDeliciousness(recipe);

                    totalDeliciousness += attenuation * fluctuation * deliciousness;
                }
                else
                {
                    // 委託料のレシピではなければ美味しさ加減ゲージを進める量固定値。
                    totalDeliciousness = (float)(foodRater.ReferenceValue + 0.5 * foodRater.EntirelySatisfactoryValue);
                }
            }
            else
            {
                float deliciousness = foodRater.ComputeDeliciousness(recipe);

                // Normal scoring: for example, deliciousness 50 × attenuation 1 × fluctuation 1.05
                // adds 52.5 to the total.
                totalDeliciousness += attenuation * fluctuation * deliciousness;
            }

        }


        /// <summary>
        /// Returns the live list as a sequence. Callers that keep the result take a ToList
        /// snapshot, as SetEatResult and CheckConditionEatResult do.
        /// </summary>
        protected IEnumerable<RecipeInfo> Recipes
        {
            get {
                return recipes;
            }
        }


        protected RecipeInfo Recipe
        {
            get {
                // Linq Last throws on an empty list, so Recipe may be read only after at least one
                // AddRecipe.
                return recipes.Last();
            }
        }

        protected override bool IsBonus
        {
            get
            {
                // Guards against a customer whose CustomerInfo has not been set yet, returning
                // false instead of dereferencing null.
                return (CustomerInfo != null) && CustomerInfo.bonus;
            }
        }

        /// <summary>
        /// Idols and player customers prefer seats whose chair's parent has Rotation of 0 or 1. If
        /// no such seat exists, the full list is returned, so narrowing never leaves the customer
        /// without a candidate.
        /// </summary>
        protected IEnumerable<SeatInfo> NarrowAvailableSeats(IEnumerable<SeatInfo> seats)
        {
            if (IsIdol || IsPlayer)
            {
                var normalSeats = seats.Where(seat => seat.ChairCell.Parent.Rotation <= 1);

                if (normalSeats.Any())
                {
                    return normalSeats;
                }
            }

            return seats;
        }


        protected SeatInfo ChooseSeat(Furniture door)
        {
            // Picks a random seat from the vacant seats for the given door, after
            // NarrowAvailableSeats has filtered them.
            return RandomUtil.RandomElementOrDefault(
                NarrowAvailableSeats(floorMaster.GetVacantSeats(door)));
        }


        protected override CustomerBehaviour.CustomerState OnReady()
        {
            // The seat chosen here is used only to pick the entrance door and is not reserved.
            // OnPoseFinished chooses and reserves a seat again later.
            SeatInfo seat = ChooseSeat(null);
            Door = floorMaster.ChooseDoor(seat);

            // Resets the dish history and score and sets the combo allowance for this visit.
            InitializeCombo(InitialRemainingCombos);

            ConditionWork.Instance.CheckConditionCustomerAction(CustomerInfo, Condition.ACTION_TYPE.ENTER);
            return CustomerBehaviour.WaitComingState.Instance;
        }


        /// <summary>
        /// Runs only in the player's own shop. Player and friend customers pop their entry words
        /// and clear the butler message at their position, and friends also trigger the welcome
        /// message.
        /// </summary>
        private void OnComeInFinished()
        {
            if (! RestaurantManager.Instance.IsMyShop)
            {
                return;
            }

            if (CustomerInfo.type == CUSTOMER_TYPE.PLAYER ||
                CustomerInfo.type == CUSTOMER_TYPE.FRIEND)
            {
                if (CustomerInfo.type == CUSTOMER_TYPE.FRIEND)
                {
                    floorMaster.SpeakWelcomeMessage();
                }

                Community.PlayerInfo playerInfo = CommunityWork.getPlayerInfo(CustomerInfo.playerId);
                PopText(playerInfo.entryWords);
                floorMaster.CancelButlerMessage(transform.localPosition);
            }
        }


        /// <summary>
        /// Returns how long to hold the entrance pose. Fever and battle mode return 0 and skip the
        /// Stay animation. Otherwise player customers use defaultPopTime and everyone else 1
        /// second. The come-in speech runs in every mode.
        /// </summary>
        protected override float InitializePosing()
        {
            OnComeInFinished();

            if (RestaurantWork.Instance.IsFever ||
                RestaurantManager.Instance.StageManager.IsBattleMode)
            {
                return 0f;
            }

            _character.CrossFadeAnim(Character.Anim.Stay);
            return IsPlayer ? defaultPopTime : 1f;
        }


        /// <summary>
        /// False here, so a plain customer who finds no vacant seat leaves instead of queueing;
        /// subclasses may override it.
        /// </summary>
        protected virtual bool WaitTurnIfSeatExists
        {
            get { return false; }
        }


        /// <summary>
        /// Has three outcomes: walk straight to a seat, join the waiting line, or leave.
        /// NumWaitingCustomers is reduced by one on every path.
        /// </summary>
        protected override CustomerBehaviour.CustomerState OnPoseFinished()
        {
            floorMaster.UpdateFeverEffect();

            // The empty-queue check makes customers already in line get seats before a newcomer.
            if (!manager.TurnWaitingCustomers.Any() && VacantSeatExists)
            {
                SeatInfo = ChooseSeat(Door);
                floorMaster.ReserveSeat(SeatInfo, this);
                // Linq Single throws unless exactly one path of the seat leads from this
                // customer's door.
                PathInfo = SeatInfo.PathInfos.Single(pathInfo => pathInfo.Door == Door);

                RestaurantWork.Instance.IsStayingEntrance = false;
                floorMaster.NumWaitingCustomers -= 1;

                ConditionWork.Instance.CheckConditionCustomerAction(CustomerInfo, Condition.ACTION_TYPE.WALK);
                return new CustomerBehaviour.WalkToSeatState(PathInfo.Path);
            }

            if (WaitTurnIfSeatExists && floorMaster.SeatExists(Door))
            {
                RestaurantWork.Instance.IsStayingEntrance = false;
                floorMaster.NumWaitingCustomers -= 1;

                ConditionWork.Instance.CheckConditionCustomerAction(CustomerInfo, Condition.ACTION_TYPE.WALK);
                // The customer is enqueued before the walking state starts, so
                // ComputeDoorToTurnWaitingPositionPath finds it in the queue and skips it when
                // checking occupied spots.
                manager.EnqueueTurnWaitingCustomer(this);
                return new WalkToTurnWaitingPositionState();
            }

            floorMaster.NumWaitingCustomers -= 1;
            return CustomerBehaviour.WaitGoOutByNoSeatState.Instance;
        }


        protected override float GetEatTimeScale(RecipeInfo recipeInfo)
        {
            // eat_rate is in units of 1/10000 and is halved normally or quartered in the tutorial.
            // For example, eat_rate 20000 gives 2.0, which becomes 1.0 normally and 0.5 in the
            // tutorial.
            float scale = recipeInfo.eat_rate / 10000.0f;

            if (RestaurantManager.Instance.IsTutorial)
            {
                return scale * 0.25f;
            }

            return scale * 0.5f;
        }


        /// <summary>
        /// Refuses a second gauge with a logged error. The gauge is parented to the customer, and
        /// the pop height offset is raised to 0.35 until DestroySatisfactionBar sets it back to 0.
        /// </summary>
        protected void CreateSatisfactionBar()
        {
            if (satisfactionBar != null)
            {
                DebugUtil.LogError("SatisfactionBar already created.");
                return;
            }

            var gauge = (GameObject)Instantiate(Resources.Load("Effects/SatisfactionGauge"));
            satisfactionBar = gauge.GetComponent<SatisfactionGauge>();
            satisfactionBar.transform.parent = transform;

            _character.PopHeightOffset = 0.35f;
        }


        private void DestroySatisfactionBar()
        {
            if (satisfactionBar != null)
            {
                Destroy(satisfactionBar.gameObject);
                satisfactionBar = null;

                _character.PopHeightOffset = 0f;
            }
        }


        /// <summary>
        /// There is no clamping, so a total above EntirelySatisfactoryValue + ReferenceValue gives
        /// a fraction above 1. For example, 150 / (200 + 100) = 0.5.
        /// </summary>
        private float ComputeSatisfactionFraction()
        {
            float maxDeliciousness = foodRater.EntirelySatisfactoryValue + foodRater.ReferenceValue;
            return TotalDeliciousness / maxDeliciousness;
        }


        /// <summary>
        /// Triggered by EatWithEventState halfway through a dish. It sends the same fraction to the
        /// gauge, if one exists, and to the stage manager together with the current Recipe.
        /// </summary>
        protected void StartIncreasingSatisfaction()
        {
            float fraction = ComputeSatisfactionFraction();

            if (satisfactionBar != null)
            {
                satisfactionBar.Fraction = fraction;
            }

            RestaurantManager.Instance.StageManager.SetEatInfo(CustomerInfo, Recipe, fraction);
        }


        protected override void OnEatStart(RecipeInfo recipeInfo)
        {
            OnEachEatStart(recipeInfo);
        }


        /// <summary>
        /// AddRecipe runs first so that Recipe, the score and the choice properties refer to this
        /// dish from then on.
        /// </summary>
        protected virtual void OnEachEatStart(RecipeInfo recipeInfo)
        {
            AddRecipe(recipeInfo);

            if (RestaurantManager.Instance.IsMyShop)
            {
                // FoodCurrentlyEating is filled only in the player's own shop. It is what
                // OnEachEatFinished and ForceFinishEatingSequence use to take money, so no payment
                // is taken in other shops.
                int servingTableId = floorLayout.GetFoodID(recipeInfo.id);

                FoodCurrentlyEating = new FoodCurrentlyEatingInfo
                {
                    Recipe = recipeInfo,
                    RecipeLevel = recipeInfo.level,
                    ServingTableId = servingTableId,
                    StartTime = System.DateTime.Now.Ticks,
                    IdolID = IdolID,
                };
            }

            floorMaster.PutFoodOnTheTable(this, recipeInfo);

            ConditionWork.Instance.CheckConditionCustomerAction(CustomerInfo, Condition.ACTION_TYPE.EAT);
        }


        /// <summary>
        /// The number of extra dishes allowed per visit, passed to InitializeCombo in OnReady. It
        /// is 0 in this class.
        /// </summary>
        protected virtual int InitialRemainingCombos
        {
            get { return 0; }
        }


        protected virtual void PopTextOnEating()
        {
            // Reaching this outside both the own shop and the tutorial is logged as an error. The
            // tutorial itself stays silent.
            if (!RestaurantManager.Instance.IsMyShop &&
                !RestaurantManager.Instance.IsTutorial)
            {
                DebugUtil.LogError("shouldn't be here.");
                return;
            }

            if (RestaurantManager.Instance.IsTutorial)
            {
                return;
            }

            // The parameter is a chance in units of 1/10000; for example, 3000 means the customer
            // speaks on about 30% of dishes.
            float probability = RestaurantWork.Instance.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_NUMS_TMP02) / 10000.0f;

            if (UnityEngine.Random.value > probability)
            {
                return;
            }

            // IsRightChoice is tested first, so if both properties are true the dish counts as
            // liked. A neutral result (0) skips speech entirely.
            int preference = IsRightChoice ? 1 : (IsWrongChoice ? -1 : 0);

            if (preference == 0)
            {
                return;
            }

            var param = new OrdinaryCustomerSpeaker.PreferenceParam
            {
                preference = preference,
                rating = FoodRating,
            };

            PopText(Speaker.GetWords(CustomerSpeakID.Eat, param));
            floorMaster.CancelButlerMessage(transform.localPosition);
        }

        /// <summary>
        /// Rating to face. It is used both for the rating effect and, through returnPathAnimData,
        /// for the walk out.
        /// </summary>
        private readonly static Dictionary<FoodRating, Character.Face> faceData
            = new Dictionary<FoodRating, Character.Face>()
        {
            { FoodRating.Excellent, Character.Face.Smile },
            { FoodRating.VeryGood, Character.Face.Normal },
            { FoodRating.Good, Character.Face.Normal },
            { FoodRating.Average, Character.Face.Shocked },
            { FoodRating.Poor, Character.Face.Shocked },
            { FoodRating.Bad, Character.Face.Angry}
        };


        /// <summary>
        /// Rating to the effect shown over the customer, with three flower levels for good ratings
        /// and two swirl levels or anger for poor ones.
        /// </summary>
        private readonly static Dictionary<FoodRating, CharacterEffect.Type> effectData
            = new Dictionary<FoodRating, CharacterEffect.Type>()
        {
            { FoodRating.Excellent, CharacterEffect.Type.Flower2 },
            { FoodRating.VeryGood, CharacterEffect.Type.Flower1 },
            { FoodRating.Good, CharacterEffect.Type.Flower0 },
            { FoodRating.Average, CharacterEffect.Type.Guruguru0 },
            { FoodRating.Poor, CharacterEffect.Type.Guruguru1 },
            { FoodRating.Bad, CharacterEffect.Type.Anger},
        };


        /// <summary>
        /// Only the Shocked face, that is Average and Poor ratings, walks out with Trudge; every
        /// other face uses Walk.
        /// </summary>
        private readonly static Dictionary<Character.Face, Character.Anim> returnPathAnimData
            = new Dictionary<Character.Face, Character.Anim>()
        {
            { Character.Face.Smile, Character.Anim.Walk },
            { Character.Face.Normal, Character.Anim.Walk },
            { Character.Face.Shocked, Character.Anim.Trudge },
            { Character.Face.Angry, Character.Anim.Walk}
        };

        /// <summary>
        /// Chains the two tables. For example, Poor maps to Shocked and then Trudge, and Bad maps
        /// to Angry and then Walk. The dictionary indexer throws for a rating missing from
        /// faceData.
        /// </summary>
        private Character.Anim GetReturnPathAnim(FoodRating rating)
        {
            var face = faceData[rating];
            return returnPathAnimData[face];
        }


        private void CreateRatingEffect(FoodRating rating)
        {
            CharacterEffectFactory.CreateEffect(gameObject, effectData[rating]);
            _character.SetFace(faceData[rating]);
        }


        /// <summary>
        /// Shows the effect for the current rating, moves the gauge 0.2 down, and reports a
        /// snapshot of the dishes with the rating cast to uint.
        /// </summary>
        protected void CreateTotalRatingEffect()
        {
            CreateRatingEffect(FoodRating);

            if(satisfactionBar != null)
            {
                satisfactionBar.positionY -= 0.2f;
            }

            RestaurantManager.Instance.StageManager.SetEatResult(
                CustomerInfo, Recipes.ToList(), (uint)FoodRating);
        }


        /// <summary>
        /// Outside a theme-cooking event, and for theme-cooking bosses during one, the dish counts
        /// as liked when the preference coefficient reaches the threshold. During an event an idol
        /// also uses the threshold. Other customers treat a non-theme dish as never liked and a
        /// theme dish as always liked.
        /// </summary>
        protected override bool IsRightChoice
        {
            get {
                if (ThemeCookingManager.Instance.IsAvailableThemeCooking())
                {
                    if (IsIdol)
                    {
                        // The parameter is in units of 1/10000: 8000 means a preference
                        // coefficient of at least 0.8 counts as liked.
                        var threshold = RestaurantWork.Instance.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_NPC_TALK_LIKE_BORDER_RATE) / 10000.0f;
                        return (foodRater.GetPreferenceCoeff(Recipe) >= threshold);
                    }
                    else
                    {
                        if (!ThemeCookingManager.Instance.IsThemeRecipe(Recipe))
                        {
                            return false;
                        }

                        if (!this.CustomerInfo.IsThemeCookingBoss)
                        {
                            return true;
                        }
                    }
                }

                {
                    var threshold = RestaurantWork.Instance.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_NPC_TALK_LIKE_BORDER_RATE) / 10000.0f;
                    return (foodRater.GetPreferenceCoeff(Recipe) >= threshold);
                }
            }
        }


        /// <summary>
        /// Mirrors IsRightChoice with the dislike threshold. During an event, ordinary customers
        /// always dislike non-theme dishes and never dislike theme dishes.
        /// </summary>
        protected override bool IsWrongChoice
        {
            get {
                if (ThemeCookingManager.Instance.IsAvailableThemeCooking())
                {
                    if (IsIdol)
                    {
                        var border = RestaurantWork.Instance.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_NPC_TALK_DISLIKE_BORDER_RATE) / 10000.0f;

                        return (foodRater.GetPreferenceCoeff(Recipe) <= border);
                    }
                    else
                    {
                        if (!ThemeCookingManager.Instance.IsThemeRecipe(Recipe))
                        {
                            return true;
                        }
                        
                        if (!this.CustomerInfo.IsThemeCookingBoss)
                        {
                            return false;
                        }
                    }
                }

                {
                    // For example, a parameter of 3000 makes a coefficient of 0.3 or lower count
                    // as disliked.
                    var threshold = RestaurantWork.Instance.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_NPC_TALK_DISLIKE_BORDER_RATE) / 10000.0f;
                    return (foodRater.GetPreferenceCoeff(Recipe) <= threshold);
                }
            }
        }

        protected override CustomerBehaviour.CustomerState OnWalkToSeatFinisied()
        {
            ConditionWork.Instance.CheckConditionCustomerAction(CustomerInfo, Condition.ACTION_TYPE.SIT);
            return new WaitFoodState();
        }

        /// <summary>
        /// Frees the seat and removes the gauge before the return action is reported.
        /// </summary>
        protected override void OnStandUp()
        {
            floorMaster.VacateSeat(this);           // 席を空ける
            DestroySatisfactionBar();

            ConditionWork.Instance.CheckConditionCustomerAction(CustomerInfo, Condition.ACTION_TYPE.RETURN);
        }


        protected void SpeakOnWaitFoodTimeOver()
        {
            Speaker.Speak(CustomerSpeakID.NoFood);
            floorMaster.CancelButlerMessage(transform.localPosition);
        }


        /// <summary>
        /// Virtual so that subclasses can change what happens when the food wait runs out; this
        /// class speaks first and then records the rating.
        /// </summary>
        protected virtual void OnWaitFoodTimeOver()
        {
            SpeakOnWaitFoodTimeOver();
            RateOnWaitFoodTimeOver();
        }


        /// <summary>
        /// Outside the player's own shop nothing is recorded, and an error is logged if this is the
        /// tutorial.
        /// </summary>
        protected void RateOnWaitFoodTimeOver()
        {
            if (! RestaurantManager.Instance.IsMyShop)
            {
                if (RestaurantManager.Instance.IsTutorial)
                {
                    DebugUtil.LogError("shouldn't be here.");
                }

                return;
            }

            // 食べずに帰ったら、不味そうな顔をして帰る
            FoodRating rating = FoodRating.Bad;

            // The crowding penalty for a Bad rating is applied even when the customer ate nothing.
            floorMaster.ApplyCrowdedCoefficient(rating);

            // Results are reported only if a dish was already eaten, which is the case when the
            // customer times out while waiting for a combo dish.
            if (this.Recipes.Count() == 0)
            {
                return;
            }

            List<RecipeInfo> tmpRecipes = this.Recipes.ToList();

            RestaurantManager.Instance.StageManager.SetEatResult(
                CustomerInfo, tmpRecipes, (uint)rating);
            RestaurantManager.Instance.StageManager.NotifyAllDone(CustomerInfo);

            ConditionWork.Instance.CheckConditionEatResult(CustomerInfo, tmpRecipes, (uint)rating);
            floorMaster.IncreaseCustomerNum();

            // Marks the visit as settled so that ForceFinishEatingSequence skips it.
            eatingSequenceFinished = true;
        }


        /// <summary>
        /// Bonus customers show their icon and a camera move and wait defaultPopTime. Player and
        /// friend customers wait only if PopText reports that text was shown. Otherwise the wait is
        /// 0 and the customer stands up on the next update.
        /// </summary>
        protected virtual CustomerBehaviour.CustomerState ShowPopUpAfterEating()
        {
            float waitTime = 0f;

            if (CustomerInfo.bonus)
            {
                PopBonusIcon();
                CustomerInfo.pop_icon = true;
                floorMaster.AddEventSetCameraMove(this);
                floorMaster.CancelButlerMessage(transform.localPosition); // ロイヤル演出時は管家メッセージを消す
                waitTime = defaultPopTime;
            }
            else if (CustomerInfo.type == CUSTOMER_TYPE.PLAYER ||
                     CustomerInfo.type == CUSTOMER_TYPE.FRIEND)
            {
                /* プレイヤーお他フレンド時の特殊会話処理 */
                Community.PlayerInfo playerInfo = CommunityWork.getPlayerInfo(CustomerInfo.playerId);
                if (PopText(playerInfo.eatWords))
                {
                    floorMaster.CancelButlerMessage(transform.localPosition);
                    waitTime = defaultPopTime;
                }
            }

            return new WaitStandingUpState(waitTime);
        }


        /// <summary>
        /// A value of 1 means repeated dishes are not attenuated in this class (any power of 1 is
        /// 1); subclasses may override it.
        /// </summary>
        protected virtual float DeliciousnessAttenuationCoeff
        {
            get { return 1f; }
        }


        /// <summary>
        /// The first dish uses Choose. Later dishes use ChooseCombo, which also receives the dishes
        /// eaten so far and the attenuation coefficient. WaitFoodState treats a null result as no
        /// food available yet.
        /// </summary>
        protected RecipeInfo ChooseRecipe()
        {
            if (this.Recipes.Count() == 0)
            {
                return recipeChooser.Choose(floorLayout, foodRater.GetPreferenceCoeff);
            }
            else
            {
                return recipeChooser.ChooseCombo(
                    floorLayout, foodRater.GetPreferenceCoeff, 
                    Recipes, DeliciousnessAttenuationCoeff);
            }
        }


        /// <summary>
        /// Settles a visit that is cut short. It does nothing if the visit is already settled or
        /// nothing was eaten. A dish still being eaten is paid for and cleared, and then the
        /// result, crowding effect and customer count are recorded.
        /// </summary>
        public override void ForceFinishEatingSequence()
        {
            if (eatingSequenceFinished)
            {
                return;
            }

            if (! this.Recipes.Any())
            {
                return;
            }

            if (FoodCurrentlyEating != null)
            {
                floorMaster.TakeMoney(Recipe, FoodCurrentlyEating.RecipeLevel);

                if (ThemeCookingManager.Instance.IsAvailableThemeCooking())
                {
                    // Unlike OnEachEatFinished, the event point is added and committed here
                    // without checking that it is positive, and idols also receive idol points.
                    var pt = ThemeCookingManager.Instance.CalcEventPoint(Recipe, FoodCurrentlyEating.RecipeLevel, IdolID);
                    UserData.AddThemeCookingEventPoint(pt);

                    UserData.CommitThemeCookingEventPoint(pt);

                    if (IsIdol)
                    {
                        var idolPt = (ushort)ThemeCookingManager.Instance.CalcIdolPoint(Recipe, IdolID);
                        UserData.AddThemeCookingIdolPoint(IdolID, idolPt);
                        UserData.CommitThemeCookingIdolPoint(IdolID, idolPt);
                    }
                }


                floorMaster.PutFoodAway(this);
                FoodCurrentlyEating = null;
            }

            ConditionWork.Instance.CheckConditionEatResult(CustomerInfo, Recipes.ToList(), (uint)FoodRating);
            floorMaster.ApplyCrowdedCoefficient(FoodRating);
            floorMaster.IncreaseCustomerNum();
        }
        

        /// <summary>
        /// Shared end-of-visit bookkeeping. Setting eatingSequenceFinished at the end stops
        /// ForceFinishEatingSequence from recording the result again.
        /// </summary>
        protected void OnEatingSequenceFinishedCommon()
        {
            ConditionWork.Instance.CheckConditionEatResult(CustomerInfo, Recipes.ToList(), (uint)FoodRating);
            floorMaster.ApplyCrowdedCoefficient(FoodRating);

            floorMaster.CreateMoneyEffect(this);
            floorMaster.IncreaseCustomerNum();

            CharacterEffectFactory.DestroyEffect(gameObject);

            eatingSequenceFinished = true;
        }


        /// <summary>
        /// In someone else's shop, outside the tutorial, the customer just smiles and stands up
        /// without any reporting. Otherwise all-done is notified before the common bookkeeping
        /// runs, and the tutorial branches into its own wait chain.
        /// </summary>
        protected virtual CustomerBehaviour.CustomerState OnEatingSequenceFinished()
        {
            if (!RestaurantManager.Instance.IsMyShop &&
                !RestaurantManager.Instance.IsTutorial)
            {
                if (IsBonus)
                {
                    DebugUtil.LogError ("IsBonus");
                }

                _character.SetFace(Character.Face.Smile);
                return new WaitStandingUpState(IsPlayer ? defaultPopTime : 0f);
            }

            RestaurantManager.Instance.StageManager.NotifyAllDone(CustomerInfo);

            OnEatingSequenceFinishedCommon();

            if (RestaurantManager.Instance.IsTutorial)
            {
                return new WaitAfterEatState_NextTutorial();
            }
            else
            {
                return ShowPopUpAfterEating();
            }
        }

        /// <summary>
        /// Removes the dish from the table. In the player's own shop it takes money at the level
        /// stored in FoodCurrentlyEating, then clears it so that ForceFinishEatingSequence cannot
        /// charge for the same dish again.
        /// </summary>
        protected void OnEachEatFinished()
        {
            floorMaster.PutFoodAway(this);

            if (RestaurantManager.Instance.IsMyShop)
            {

                if (FoodCurrentlyEating != null)
                {
                    floorMaster.TakeMoney(Recipe, FoodCurrentlyEating.RecipeLevel);

                    if (ThemeCookingManager.Instance.IsAvailableThemeCooking())
                    {
                        var pt = ThemeCookingManager.Instance.CalcEventPoint(Recipe, FoodCurrentlyEating.RecipeLevel, IdolID);

                        // Points are added and committed (shown) here. A positive gain also
                        // pauses the flow in WaitGainPointState before any combo or finish.
                        if (pt > 0)
                        {
                            UserData.AddThemeCookingEventPoint(pt);
                            UserData.CommitThemeCookingEventPoint(pt);

                            // 表示
                            CharacterEffectFactory.DestroyEffect(gameObject);
                            _character.CrossFadeAnim(Character.Anim.Sit);

                            PopGainThemeCookingEventPoint(pt);
                            IsDispGainPoint = true;


                        }
                    }

                    FoodCurrentlyEating = null;
                }
                else
                {
                    DebugUtil.Log("Shouldn't call TakeMoney. FoodCurrentlyEating is already cleared.");
                }
            }
        }

        /// <summary>
        /// The point pop-up takes priority: when it is showing, the combo decision is postponed to
        /// OnWaitGainPointFinished.
        /// </summary>
        protected override CustomerBehaviour.CustomerState OnEatFinished()
        {
            OnEachEatFinished();

            if (IsDispGainPoint)
            {
                return new WaitGainPointState(_pop_time);
            }

            // Combos happen only in the player's own shop and only while ShouldComboOccurs holds.
            if (RestaurantManager.Instance.IsMyShop &&
                ShouldComboOccurs)
            {
                remainingCombos --;
                return new StartComboFoodState();
            }
            else
            {
                return OnEatingSequenceFinished();
            }
        }

        /// <summary>
        /// Hides the point pop-up and makes the same combo-or-finish decision that OnEatFinished
        /// would have made.
        /// </summary>
        protected override CustomerBehaviour.CustomerState OnWaitGainPointFinished()
        {
            IsDispGainPoint = false;
            DestroyPop();
            
            if (RestaurantManager.Instance.IsMyShop &&
                ShouldComboOccurs)
            {
                remainingCombos--;
                return new StartComboFoodState();
            }
            else
            {
                return OnEatingSequenceFinished();
            }
        }

        /// <summary>
        /// Skipped when visiting another shop. Otherwise the customer complains about the lack of
        /// seats, hides the icon, and applies the crowding effect for a Poor rating.
        /// </summary>
        protected override void OnWaitGoOutByNoSeatStart()
        {
            if (RestaurantManager.Instance.IsVisitingShop)
            {
                return;
            }

            PopText(Speaker.GetWords(CustomerSpeakID.NoSeatsAvailable));
            CustomerInfo.pop_icon = false;

            floorMaster.ApplyCrowdedCoefficient(FoodRating.Poor);
        }


        protected override void OnGoOutStart()
        {
            CustomerInfo.pop_icon = false;
        }

        protected override void OnFinished()
        {
            // Called as the last step when the customer has finished, handing it back to the
            // manager.
            manager.PutCustomerOutFloor(this);              // お客さんを置く
        }


        /// <summary>
        /// Only the player's own shop and the tutorial use EatWithEventState, which runs the
        /// speech, gauge and rating events while eating.
        /// </summary>
        protected override CustomerBehaviour.EatState CreateEatState(RecipeInfo recipeInfo, float time)
        {
            if (!RestaurantManager.Instance.IsMyShop &&
                !RestaurantManager.Instance.IsTutorial)
            {
                return base.CreateEatState(recipeInfo, time);
            }

            return new EatWithEventState(recipeInfo, time);
        }


        //--------------------------------------------------
        // ごはんを待つ人
        //--------------------------------------------------

        protected class WaitFoodState : CustomerBehaviour.CustomerState
        {
            /// <summary>
            /// Counts down from 15 seconds of patience. The customer turns angry when 5 seconds
            /// remain and leaves at 0.
            /// </summary>
            private float timer;
            private bool isAngry;

            public override void Enter(CustomerBehaviour c)
            {
                isAngry = false;
                timer = 15.0f;
            }

            private void Angry(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                customer._character.SetFace(Character.Face.Angry);
                CharacterEffectFactory.CreateEffect(customer._character.gameObject, CharacterEffect.Type.Anger);

                if(customer.sound != null)
                {
                    customer.sound.PlaySe ("SE_FACE_PUI");
                }
            }

            /// <summary>
            /// Looks for a dish on every frame, so food placed at any moment ends the wait. The
            /// tutorial never counts down. For example, with 15 seconds the customer becomes angry
            /// after 10 seconds and leaves after 15.
            /// </summary>
            public override void Update(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                RecipeInfo recipeInfo = customer.ChooseRecipe();

                if (recipeInfo != null)     // ごはんがあったら！
                {
                    // Removes the anger effect and face from the earlier warning so that the
                    // customer starts eating with a normal face.
                    if (isAngry)
                    {
                        CharacterEffectFactory.DestroyEffect (customer._character.gameObject, CharacterEffect.Type.Anger);
                        customer._character.SetFace(Character.Face.Normal);
                    }

                    customer.fsm.State = customer.CreateEatState(recipeInfo);
                    return;
                }

                if (RestaurantManager.Instance.IsTutorial)
                {
                    return;     // チュートリアルでは逃げない
                }

                float deltaTime = RestaurantManager.DeltaTime;
                this.timer -= deltaTime;

                if (!isAngry && this.timer <= 5.0f)
                {
                    Angry(customer);
                    isAngry = true;
                }

                if (this.timer <= 0.0f)     // 待ちきれなかったら
                {
                    customer.OnWaitFoodTimeOver();

                    // The walk-out animation is looked up for Bad, which gives the Angry face and
                    // Walk.
                    customer.fsm.State = new WalkToDoorState(customer.GetReturnPathAnim(FoodRating.Bad));
                    return;
                }
            }
        }


        protected abstract class WaitAfterEatState : CustomerBehaviour.CustomerState
        {
            /// <summary>
            /// Seconds left before OnFinished picks the next state; it is decreased by
            /// RestaurantManager.DeltaTime on every update.
            /// </summary>
            private float time;


            public abstract CustomerBehaviour.CustomerState OnFinished(CustomerBehaviour bc);


            public WaitAfterEatState(float time)
            {
                this.time = time;
            }


            public override void Update(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                time -= RestaurantManager.DeltaTime;

                if (time <= 0.0f)
                {
                    customer.fsm.State = OnFinished(bc);
                    return;
                }
            }
        }


        //--------------------------------------------------
        // 立ち上がり＆帰る直前の人
        //--------------------------------------------------

        protected class WaitStandingUpState : CustomerBehaviour.CustomerState
        {
            /// <summary>
            /// Seconds before walking to the door. The walk animation is taken from FoodRating at
            /// that moment, so it reflects all dishes eaten.
            /// </summary>
            private float time;

            public WaitStandingUpState(float time)
            {
                this.time = time;
            }

            public override void Update(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                time -= RestaurantManager.DeltaTime;

                if (time <= 0.0f)
                {
                    customer.fsm.State = new WalkToDoorState(
                        customer.GetReturnPathAnim(customer.FoodRating));
                    return;
                }
            }
        }


        /// <summary>
        /// First step of the tutorial ending: wait 2 seconds, then fade to black over 0.5 seconds.
        /// </summary>
        private class WaitAfterEatState_NextTutorial : WaitAfterEatState
        {
            const float time = 2.0f;

            public WaitAfterEatState_NextTutorial()
                : base(time)
            {
            }

            public override CustomerBehaviour.CustomerState OnFinished(CustomerBehaviour bc)
            {
                Fade.FadeOut(Color.black, 0.5f, false);
                return new WaitAfterEatState_NextTutorial2();
            }
        }



        /// <summary>
        /// Second step: wait 0.5 seconds, advance the Tutorial object found by name, then stand up
        /// after defaultPopTime.
        /// </summary>
        private class WaitAfterEatState_NextTutorial2 : WaitAfterEatState
        {
            const float time = 0.5f;

            public WaitAfterEatState_NextTutorial2()
                : base(time)
            {
            }

            public override CustomerBehaviour.CustomerState OnFinished(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;
                GameObject.Find("Tutorial").GetComponent<Tutorial>().NextStep();
                return new WaitStandingUpState(customer.defaultPopTime);
            }
        }



        //--------------------------------------------------




        //--------------------------------------------------
        // 料理を始める人
        //--------------------------------------------------
        private class StartComboFoodState : CustomerBehaviour.CustomerState
        {
            /// <summary>
            /// A 3-second pause between combo dishes. The customer says it wants more, using
            /// NumCombos, and then returns to WaitFoodState, where ChooseRecipe picks the next dish
            /// through ChooseCombo.
            /// </summary>
            const float waitTime = 3.0f;

            private float timer;


            private void PlaySE(string name)
            {
                SoundPlayer sound =
                    GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();

                if (sound == null)
                {
                    DebugUtil.LogError("SoundPlayer not found.");
                }

                sound.PlaySe(name);
            }


            public override void Enter(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                customer._character.SetFace(Character.Face.Normal);

                // NumCombos counts the dishes already eaten minus one, so after the first dish it
                // passes 0.
                customer.PopTextSp(customer.Speaker.GetWords(CustomerSpeakID.WantToEatMore, customer.NumCombos));

                timer = waitTime;
            }

            public override void Update(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                float deltaTime = RestaurantManager.DeltaTime;
                timer -= deltaTime;

                if (timer <= 0)
                {
                    customer.fsm.State = new WaitFoodState();
                    return;
                }
            }

            public override void Exit(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                customer._character.SetFace(Character.Face.Normal);
            }
        }


        //--------------------------------------------------
        // 食事中の人(イベント)
        //--------------------------------------------------
        private class EatWithEventState : EatState
        {
            /// <summary>
            /// One timed step of eating: the elapsed time at which it fires and an optional action.
            /// The final entry has no action and only marks endTime.
            /// </summary>
            private class EatEvent
            {
                public float time;
                public System.Action<Customer> action;
            }

            private List<EatEvent> events;

            private int eventIndex;

            /// <summary>
            /// Set when this is the second or later dish of a customer who can have combos. It
            /// doubles TimeScale.
            /// </summary>
            private bool isCombo;

            public EatWithEventState(RecipeInfo recipeInfo, float time)
                : base (recipeInfo, time)
            {
            }

            protected override float TimeScale
            {
                get {
                    return isCombo ? 2.0f : base.TimeScale;
                }
            }


            /// <summary>
            /// Holds back the rating effect while another combo dish will follow, so the total
            /// rating appears only after the last dish.
            /// </summary>
            private void CreateTotalRatingEffect(Customer c)
            {
                if (c.ShouldComboOccurs)
                {
                    return;
                }

                c.CreateTotalRatingEffect();
            }


            protected override void OnEnter (CustomerBehaviour bc)
            {
                Customer owner = (Customer)bc;

                // The combo counter is shown only for customers who can have combos at all, and
                // the count shown is the number of dishes in the history.
                if(owner.InitialRemainingCombos != 0)
                {
                    int numCombos = owner.Recipes.Count();
                    owner.CreateComboCounter(numCombos);

                    if (numCombos >= 2)
                    {
                        isCombo = true;
                    }
                }

                // For example, endTime 4 seconds gives speech at 1.2, the gauge at 2.0, the rating
                // at 2.0 and the end marker at 4.0.
                var dispEffectTime = 0.3f * endTime;
                var riseSatisfactionTime = 0.5f * endTime;
                var dispRatingEffectTime = 0.5f * endTime;

                this.events = new List<EatEvent> ()
                {
                    new EatEvent { time = dispEffectTime,
                        action = (customer) => { customer.PopTextOnEating(); }
                    },

                    new EatEvent{
                        time = riseSatisfactionTime,
                        action = (customer) => { customer.StartIncreasingSatisfaction();
                                               }
                    },

                    new EatEvent { time = dispRatingEffectTime, 
                        action = CreateTotalRatingEffect
                        },

                    new EatEvent { time = endTime }
                };

                // OrderBy is a stable sort, so at equal times the gauge event still fires before
                // the rating event.
                this.events = this.events.OrderBy(x => x.time).ToList();

                this.eventIndex = 0;
            }


            protected override void OnUpdate(CustomerBehaviour bc)
            {
                Customer customer = (Customer)bc;

                // The while loop fires every event whose time has been reached, so several events
                // can run in one frame.
                while (timer >= events[eventIndex].time)
                {
                    var action = events[eventIndex].action;

                    if (action != null)
                    {
                        action(customer);
                    }

                    eventIndex++;
                }
            }
        }


        /// <summary>
        /// Enter computes a path to a free waiting spot and starts walking. If no path is found, no
        /// tracker or animation is set. Each Update first tries to take a seat and otherwise keeps
        /// walking, and arrival switches to WaitTurnState.
        /// </summary>
        protected class WalkToTurnWaitingPositionState : CustomerBehaviour.CustomerState
        {
            public override void Enter(CustomerBehaviour bc)
            {
                Customer customer = bc as Customer;
                Vector3[] path = customer.ComputePathToTurnWaitingPosition();

                if (path != null)
                {
                    // Records the end cell so that later arrivals treat this spot as occupied by
                    // the line.
                    customer.turnWaitingPosition = Customer.WorldToMap(path[path.Length - 1]);

                    customer._tracker = new PathTracker(path, customer._character.transform.forward);
                    customer._character.CrossFadeAnim(Character.Anim.Walk);
                    customer._character.SetFace(Character.Face.Normal);
                }
            }

            public override void Update(CustomerBehaviour bc)
            {
                Customer customer = bc as Customer;

                if (customer.ReserveSeatAsTurnWaitingCustomer())
                {
                    customer.fsm.State = new CustomerBehaviour.WalkToSeatState(customer.GetPathToReservedSeat());
                    return;
                }

                if (customer.WalkTo(RestaurantManager.DeltaTime))
                {
                    customer.fsm.State = new WaitTurnState();
                    return;
                }
            }
        }


        /// <summary>
        /// Faces a fixed diagonal direction and plays the Pose animation for its clip length plus 1
        /// second. It then takes a seat if it can, or walks to a freshly computed waiting spot,
        /// which may be closer to the door.
        /// </summary>
        protected class WaitTurnState : CustomerBehaviour.CustomerState
        {
            private float time;

            public override void Enter(CustomerBehaviour bc)
            {
                var c = bc as Customer;
                c.transform.localRotation = Quaternion.LookRotation(new Vector3(1f, 0f, 1f), Vector3.up);
                c._character.CrossFadeAnim(Character.Anim.Pose);

                var clipTime = c._character.GetAnimationClip(Character.Anim.Pose).length;

                time = clipTime + 1f;
            }

            public override void Update(CustomerBehaviour bc)
            {
                var c = bc as Customer;

                time -= RestaurantManager.DeltaTime;

                if (time <= 0.0f)
                {
                    if (c.ReserveSeatAsTurnWaitingCustomer())
                    {
                        c.fsm.State = new WalkToSeatState(c.GetPathToReservedSeat());
                    }
                    else
                    {
                        c.fsm.State = new WalkToTurnWaitingPositionState();
                    }
                    return;
                }
            }
        }


        /// <summary>
        /// Places a combo counter near the table: the cell's y and x become world x and z, +0.5
        /// centres it in the cell, and the counter is offset 0.68 along the camera's right and 0.04
        /// down. A missing table is logged and no counter is made.
        /// </summary>
        private void CreateComboCounter(int num)
        {
            var cameraRight = Camera.main.transform.right;
            var offset =
                -0.04f * Vector3.up +
                0.68f * cameraRight;

            // テーブルのオブジェクトを取得する
			FurnitureCell tableFurnitureCell = floorMaster.GetTableFurnitureCell(this);

            if (tableFurnitureCell == null)
            {
                DebugUtil.LogError("tableFurnitureCell == null");
                return;
            }

            var tableHeight = tableFurnitureCell.Parent.Data.TableHeight;

            var tablePos = new Vector3(tableFurnitureCell.Position.y +0.5f,
                                       tableHeight,
                                       tableFurnitureCell.Position.x +0.5f);



            var effect = (GameObject)Instantiate(
                Resources.Load("Effects/ComboCounter"),
                tablePos + offset,
                Quaternion.identity);

            var comboCounter = effect.GetComponent<ComboCounter>();
            comboCounter.Value = num;
        }


        /// <summary>
        /// Sums the distances between consecutive points. A single-point path has length 0, and
        /// Linq First throws on an empty one.
        /// </summary>
        private static float ComputePathLength(IEnumerable<Vector3> path)
        {
            float length = 0.0f;
            var prev = path.First();

            foreach (var point in path.Skip(1))
            {
                length += Vector3.Distance(prev, point);
                prev = point;
            }

            return length;
        }


        //--------------------------------------------------
        
        // 最短経路で席に向かう
        private IEnumerable<Vector3> GetPathToSeat(SeatInfo seat)
        {
            // Tries the cell next to the seat in each of the 4 directions the seat allows and
            // keeps the shortest path. The seat position is then appended and the first point
            // replaced with the exact current position. Returns null when no direction has a path.
            var paths = new List<Vector3[]>();

            foreach (int i in Enumerable.Range(0, 4))
            {
                if (!seat.IsAvailableDir(i))
                {
                    continue;
                }

                var origin = seat.Position + FloorLayout.GetDir(i);

                var path = floorLayout.FindPath(transform.localPosition, origin, false);

                if (path != null)
                {
                    paths.Add(path);
                }
            }

            if (!paths.Any())
            {
                DebugUtil.LogError("GetWanderingPath: path not found");
                return null;
            }

            var pathList = GetShortestPath(paths).ToList();
            pathList.Add(seat.Position);
            pathList[0] = transform.localPosition;
            return pathList;
        }

        private IEnumerable<Vector3> GetPathToReservedSeat()
        {
            return GetPathToSeat(SeatInfo);
        }


        /// <summary>
        /// Ties keep the earliest path because only a strictly longer path replaces it. Linq First
        /// requires at least one path.
        /// </summary>
        private static Vector3[] GetLongestPath(IEnumerable<Vector3[]> paths)
        {
            Vector3[] longestPath = paths.First();
            float longestLength = ComputePathLength(longestPath);

            foreach (Vector3[] path in paths.Skip(1))
            {
                float currentLength = ComputePathLength(path);

                if (currentLength > longestLength)
                {
                    longestPath = path;
                    longestLength = currentLength;
                }
            }

            return longestPath;
        }

        private static Vector3[] GetShortestPath(IEnumerable<Vector3[]> paths)
        {
            // Ties keep the earliest path because only a strictly shorter path replaces it. The
            // callers here check that the list is not empty before calling.
            Vector3[] shortestPath = paths.First();
            float shortestLength = ComputePathLength(shortestPath);

            foreach (Vector3[] path in paths.Skip(1))
            {
                float currentLength = ComputePathLength(path);

                if (currentLength < shortestLength)
                {
                    shortestPath = path;
                    shortestLength = currentLength;
                }
            }

            return shortestPath;
        }


        //--------------------------------------------------


        private bool VacantSeatExists
        {
            get {
                // Asks the floor whether a seat is vacant for this customer's entrance door.
                return floorMaster.VacantSeatExists(Door);
            }
        }

        private bool IsInMap(IntVector2 position)
        {
            // Checks that the cell lies inside the layout: for example, with MaxX 10 the valid x
            // values are 0 to 9.
            return (0 <= position.x) &&
                position.x < floorLayout.MaxX &&
                    (0 <= position.y) &&
                    position.y < floorLayout.MaxY;
        }

        private bool IsMapEmpty(IntVector2 position)
        {
            // A cell counts as empty only if it has no furniture and is inside the map.
            return (floorLayout.GetFurnitureCell(position.x, position.y) == null) &&
                    IsInMap(position);
        }


        /// <summary>
        /// Converts a world position to integer map cell coordinates through FloorLayout.ToCellPos.
        /// </summary>
        protected static IntVector2 WorldToMap(Vector3 w)
        {
            int x, y;
            FloorLayout.ToCellPos(out x, out y, w);
            return new IntVector2(x, y);
        }

        private bool IsDoor(int x, int y)
        {
            var cell = floorLayout.GetFurnitureCell(x, y);
            // True only when the cell holds furniture whose type is Door.
            return (cell != null) && (cell.Parent.Data.Type == FurnitureType.Door);
        }


        /// <summary>
        /// Doors sit just outside the map at x = -1 or y = -1, so only cells in row or column 0 can
        /// be in front of one. For example, (0,3) checks (-1,3), (4,0) checks (4,-1), (0,0) checks
        /// both, and (2,2) is always false.
        /// </summary>
        private bool IsFrontOfDoor(int x, int y)
        {
            if (x == 0 && y == 0)
            {
                return IsDoor(-1, 0) || IsDoor(0, -1);
            }
            else if (x == 0)
            {
                return IsDoor(-1, y);
            }
            else
            {
                return y == 0 && IsDoor(x, -1);
            }
        }


        /// <summary>
        /// When Door.Y is not -1 the door is on the x = -1 edge, so the line grows along +x and
        /// spreads along y. Otherwise the door is on the y = -1 edge, so the line grows along +y
        /// and spreads along -x. Each of 7 rows is scanned from its centre cell outward, +1..+6 and
        /// then -1..-6 sideways.
        /// </summary>
        private Vector3[] ComputeDoorToTurnWaitingPositionPath()
        {
            var side = Door.Y != -1 ? new IntVector2(0, 1) : new IntVector2(-1, 0);
            var forward = Door.Y != -1 ? new IntVector2(1, 0) : new IntVector2(0, 1);
            var basePosition = Door.Y != -1 ? new IntVector2(0, Door.Y) : new IntVector2(Door.X, 0);
            // The customer itself is already in the queue, so it is excluded here to avoid
            // treating its own earlier spot as taken.
            var customers = manager.TurnWaitingCustomers.Where(customer => customer != this).Cast<Customer>();

            var pathToFrontOfTheLine = new List<Vector3[]>();
            var pathToFrontOfDoor = new List<Vector3[]>();
            var pathToTheLine = new List<Vector3[]>();

            foreach (int i in Enumerable.Range(0, 7))
            {
                var positions = new List<IntVector2>();
                var curPosition = basePosition + i * forward;
                positions.Add(curPosition);

                foreach(int sideDist in Enumerable.Range(1, 6))
                {
                    positions.Add(curPosition + (sideDist * side));
                }

                foreach(int sideDist in Enumerable.Range(1, 6))
                {
                    positions.Add(curPosition - (sideDist * side));
                }

                foreach (var target in positions)
                {
                    if (!IsMapEmpty(target))
                    {
                        continue;
                    }

                    var origin = FloorLayout.ToWorldPos(basePosition.x, basePosition.y);
                    var destination = FloorLayout.ToWorldPos(target.x, target.y);
                    var path = floorLayout.FindPath(origin, destination, false);

                    if (path == null)
                    {
                        continue;
                    }

                    // Candidates are sorted by kind. A cell held by another queued customer is a
                    // last resort. A cell in front of a door is a middle choice. A cell whose path
                    // is longer than its straight grid distance is a detour.
                    if (customers.Any(customer => (customer.turnWaitingPosition == target)))
                    {
                        pathToTheLine.Add(path);
                    }
                    else if(IsFrontOfDoor(target.x, target.y))
                    {
                        pathToFrontOfDoor.Add(path);
                    }
                    else if(Mathf.Abs((target - basePosition).x) + Mathf.Abs((target - basePosition).y) 
                        < MathUtil.FloatToNearestInt(ComputePathLength(path)))
                    {
                        pathToFrontOfTheLine.Add(path);
                    }
                    else
                    {
                        return path;
                    }
                }
            }

            // Fallback order when no direct spot exists: detour spots first, then spots in front
            // of a door, then occupied spots, taking the shortest path in the first list that is
            // not empty.
            var pathCandidates = new List<List<Vector3[]>>
            {
                pathToFrontOfTheLine,
                pathToFrontOfDoor,
                pathToTheLine,
            };

            foreach (var paths in pathCandidates)
            {
                if (!paths.Any())
                {
                    continue;
                }

                return GetShortestPath(paths);
            }

            DebugUtil.LogError("no waiting position.");
            return null;
        }


        /// <summary>
        /// Finds a waiting spot and then pathfinds from the customer's current position to the end
        /// of that spot's path. The first point is replaced with the exact current position.
        /// Returns null if either step fails.
        /// </summary>
        protected Vector3[] ComputePathToTurnWaitingPosition()
        {
            var doorToTurnWaitingPositionPath = ComputeDoorToTurnWaitingPositionPath();

            Vector3[] guestToDoorPath = null;

            if (doorToTurnWaitingPositionPath != null)
            {
                guestToDoorPath = floorLayout.FindPath(
                    transform.localPosition,
                    doorToTurnWaitingPositionPath[doorToTurnWaitingPositionPath.Length - 1], true);
                // The pathfinding is allowed to return null here. If it does, null is returned
                // to the caller.
                if (guestToDoorPath != null)
                {
                    guestToDoorPath[0] = transform.localPosition;
                }
            }

            return guestToDoorPath;
        }


        /// <summary>
        /// Succeeds only for the customer at the front of the queue and only when a seat is vacant;
        /// the reserve callback does the actual reservation. Linq Single throws unless this
        /// customer appears exactly once in the queue.
        /// </summary>
        protected bool ReserveSeatAsTurnWaitingCustomer(bool vacantSeatExists, System.Action reserve)
        {
            if (!manager.TurnWaitingCustomers.Single(c => c == this))
            {
                DebugUtil.LogError("is not turn waiting customer.");
                return false;
            }

            if (manager.FrontOfTurnWaitingCustomers != this)
            {
                return false;
            }

            if (vacantSeatExists)
            {
                reserve();
                return true;
            }

            return false;
        }


        protected bool ReserveSeatAsTurnWaitingCustomer()
        {
            // 席が空いたら
            System.Action r = () =>
            {
                // Dequeuing before the seat is chosen moves the next customer to the front before
                // this one leaves the line.
                manager.DequeueTurnWaitingCustomer();

                SeatInfo = ChooseSeat(Door);
                floorMaster.ReserveSeat(SeatInfo, this);
                PathInfo = SeatInfo.PathInfos.Single(pathInfo => pathInfo.Door == Door);
            };

            return ReserveSeatAsTurnWaitingCustomer(VacantSeatExists, r);
        }

    }

}
