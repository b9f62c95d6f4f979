/*
 * Scores how much one customer values a recipe and turns that score into a satisfaction value and
 * a FoodRating. InitializeStaticParameters must run first: it fills the shared coefficient tables
 * and rating thresholds from NPCParams, dividing each raw integer by 10000. A FoodRater is then
 * built per customer from stage, boss or theme-cooking boss data, which fixes its genre rates,
 * taste rules and satisfaction bounds. ComputeDeliciousness multiplies a recipe's deliciousness by
 * a preference coefficient. That coefficient is chosen by whether the customer is an idol, a boss
 * or both. ComputeSatisfaction and GetFoodRating then map summed deliciousness onto the
 * thresholds, and ComputeSatisfactionIdol scores idols directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stage;
using IxtaVel;
using UnityEngine;

namespace Restaurant
{
    public class FoodRater
    {
        /// <summary>
        /// Ordered from worst to best. Each idol coefficient table, the rating table and the
        /// incremental satisfaction table has an entry for all five values.
        /// </summary>
        public enum Preference
        {
            Hate,
            Dislike,
            DontMind,
            Like,
            Love
        }

        /// <summary>
        /// Per taste type multipliers applied to matching taste rules in the constructor.
        /// InitializeStaticParameters rebuilds it, storing the like and favorite params as read and
        /// the dislike param negated, so dislike rules lower the score.
        /// </summary>
        private static Dictionary<STAGE_TASTE_TYPE, float> basePreferenceCoeffs = new Dictionary<STAGE_TASTE_TYPE, float>();

        /// <summary>
        /// GetPreferenceIdol checks these in order and returns the first match, so a recipe that is
        /// both favorite and disliked for one idol counts as Love. No entry yields DontMind; that
        /// is the fallback when nothing matches.
        /// </summary>
        private static readonly FoodRater.IdolPreferencePredicatePair[] ppData = new FoodRater.IdolPreferencePredicatePair[]
        {
            new FoodRater.IdolPreferencePredicatePair
            {
                predicate = ((RecipeInfo recipe, int idolID) => recipe.IsFavoriteByIdol(idolID)),
                preference = FoodRater.Preference.Love
            },
            new FoodRater.IdolPreferencePredicatePair
            {
                predicate = ((RecipeInfo recipe, int idolID) => recipe.IsLikedByIdol(idolID)),
                preference = FoodRater.Preference.Like
            },
            new FoodRater.IdolPreferencePredicatePair
            {
                predicate = ((RecipeInfo recipe, int idolID) => recipe.IsDislikedByIdol(idolID)),
                preference = FoodRater.Preference.Dislike
            },
            new FoodRater.IdolPreferencePredicatePair
            {
                predicate = ((RecipeInfo recipe, int idolID) => recipe.IsAbhorByIdol(idolID)),
                preference = FoodRater.Preference.Hate
            }
        };

        /// <summary>
        /// Param slots for the favorite and like multipliers. Their STAGE_TASTE_TYPE keys later
        /// index the constructor's taste rule list.
        /// </summary>
        private static readonly Dictionary<STAGE_TASTE_TYPE, NPC_PARAM_SIMPLE_KIND> basePreferenceCoeffParamIndices =
            new Dictionary<STAGE_TASTE_TYPE, NPC_PARAM_SIMPLE_KIND>()
            {
                {STAGE_TASTE_TYPE.STAGE_TASTE_TYPE_FAVORITE, NPC_PARAM_SIMPLE_KIND.NPSK_TASTE_FAVORITE_PARAM},
                {STAGE_TASTE_TYPE.STAGE_TASTE_TYPE_LIKE, NPC_PARAM_SIMPLE_KIND.NPSK_TASTE_LIKE_PARAM}
            };

        /// <summary>
        /// Kept apart from the table above because its value is negated when loaded.
        /// </summary>
        private static readonly Dictionary<STAGE_TASTE_TYPE, NPC_PARAM_SIMPLE_KIND> baseMinusPreferenceCoeffParamIndices =
            new Dictionary<STAGE_TASTE_TYPE, NPC_PARAM_SIMPLE_KIND>()
            {
                {STAGE_TASTE_TYPE.STAGE_TASTE_TYPE_DISLIKE, NPC_PARAM_SIMPLE_KIND.NPSK_TASTE_DISLIKE_PARAM}
            };

        /// <summary>
        /// Param slots giving the flat coefficient an idol customer applies to a recipe of each
        /// preference.
        /// </summary>
        private static readonly Dictionary<Preference, NPC_PARAM_SIMPLE_KIND> preferenceCoeffIdolParamIndices =
            new Dictionary<Preference, NPC_PARAM_SIMPLE_KIND>()
            {
                { Preference.Hate, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_ABHOR_RECIPE_SATISFY },
                { Preference.Dislike, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_DISLIKE_RECIPE_SATISFY },
                { Preference.DontMind, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_NORMAL_RECIPE_SATISFY },
                { Preference.Like, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_LIKE_RECIPE_SATISFY },
                { Preference.Love, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_FAVORITE_RECIPE_SATISFY }
            };

        /// <summary>
        /// Same per-preference slots for idol bosses, whose coefficient multiplies the normal genre
        /// and taste score instead of replacing it.
        /// </summary>
        private static readonly Dictionary<Preference, NPC_PARAM_SIMPLE_KIND> preferenceCoeffIdolBossParamIndices =
            new Dictionary<Preference, NPC_PARAM_SIMPLE_KIND>()
            {
                { Preference.Hate, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_BOSS_ABHOR_RECIPE_SATISFY },
                { Preference.Dislike, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_BOSS_DISLIKE_RECIPE_SATISFY },
                { Preference.DontMind, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_BOSS_NORMAL_RECIPE_SATISFY },
                { Preference.Like, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_BOSS_LIKE_RECIPE_SATISFY },
                { Preference.Love, NPC_PARAM_SIMPLE_KIND.NPSK_IDOL_BOSS_FAVORITE_RECIPE_SATISFY }
            };

        /// <summary>
        /// Param slots for rating thresholds, keyed by the FoodRating whose integer value is the
        /// array index written.
        /// </summary>
        private static readonly Dictionary<FoodRating, NPC_PARAM_SIMPLE_KIND> foodRatingThresholdsParamIndices =
            new Dictionary<FoodRating, NPC_PARAM_SIMPLE_KIND>
            {
                { FoodRating.Poor, NPC_PARAM_SIMPLE_KIND.NPSK_SATISFY_SO_BAD_BORDER_RATE },
                { FoodRating.Average, NPC_PARAM_SIMPLE_KIND.NPSK_SATISFY_BAD_BORDER_RATE },
                { FoodRating.Good, NPC_PARAM_SIMPLE_KIND.NPSK_SATISFY_NORMAL_BORDER_RATE },
                { FoodRating.VeryGood, NPC_PARAM_SIMPLE_KIND.NPSK_NUMS_TMP01 }
            };

        private static Dictionary<Preference, float> preferenceCoeffIdol = new Dictionary<Preference, float>();

        private static Dictionary<Preference, float> preferenceCoeffIdolBoss = new Dictionary<Preference, float>();

        /// <summary>
        /// Rating that each idol preference maps onto. ComputeBaseSatisfactionIdol uses the index
        /// one below it to pick a threshold.
        /// </summary>
        private static readonly Dictionary<Preference, FoodRating> preferenceToRating = new Dictionary<Preference, FoodRating>
        {
            { Preference.Love, FoodRating.Excellent },
            { Preference.Like, FoodRating.VeryGood },
            { Preference.DontMind, FoodRating.Good },
            { Preference.Dislike, FoodRating.Average },
            { Preference.Hate, FoodRating.Poor }
        };

        /// <summary>
        /// Love and Like keep default zero values, so their level bonus is always 0. Worse
        /// preferences gain more per level and cap higher.
        /// </summary>
        private static readonly Dictionary<Preference, IdolIncrementalSatisfaction> idolIncrementalSatisfactionData = new Dictionary<Preference, IdolIncrementalSatisfaction>
        {
            { Preference.Love, new IdolIncrementalSatisfaction() },
            { Preference.Like, new IdolIncrementalSatisfaction() },
            { Preference.DontMind, new IdolIncrementalSatisfaction
            {
                incrementalValue = 0.01f,
                max = 0.1f
            } },
            { Preference.Dislike, new IdolIncrementalSatisfaction
            {
                incrementalValue = 0.03f,
                max = 0.4f
            } },
            { Preference.Hate, new IdolIncrementalSatisfaction
            {
                incrementalValue = 0.05f,
                max = 0.6f
            } }
        };

        /// <summary>
        /// Starts empty, so GetFoodRating returns Excellent for any input and
        /// ComputeBaseSatisfactionIdol throws. This lasts until InitializeStaticParameters replaces
        /// it with five entries.
        /// </summary>
        private static float[] foodRatingThresholds = new float[0];

        /// <summary>
        /// Coefficient of the taste entry at index 3, used as the starting total of every flags
        /// score.
        /// </summary>
        private readonly float defaultScore;

        /// <summary>
        /// Taste rules left after index 3 is removed; the constructor scales their coeff fields
        /// once.
        /// </summary>
        private readonly List<FoodRater.PreferenceFlags> preferenceFlagsData;

        /// <summary>
        /// Genre multipliers indexed by the integer value of RECIPE_GENRE.
        /// </summary>
        private readonly float[] genrePreferenceCoeffData;

        /// <summary>
        /// Drawn once at construction from the customer's reference range, so one rater keeps the
        /// same value for all its calls.
        /// </summary>
        private readonly float referenceValue;

        private readonly float entirelySatisfactoryValue;

        private readonly bool isBoss;

        /// <summary>
        /// Zero means the customer is not an idol.
        /// </summary>
        private readonly int idolId;

        /// <summary>
        /// Reads data through RestaurantManager's stage manager, so that must be set up first.
        /// Story bosses and theme-cooking bosses both set isBoss, and neither blends stage data;
        /// only ordinary customers lerp between the old and current stage.
        /// </summary>
        public FoodRater(CustomerInfo customerInfo)
        {
            Stage.Manager stageManager = RestaurantManager.Instance.StageManager;
            uint[] genreRates;
            FoodRater.CustomerData data;
            Stage.StageTasteData[] tasteData;

            if (customerInfo.IsBoss)
            {
                StageBossData bossData = stageManager.GetBossData(customerInfo.bossId);
                genreRates = bossData.genre_rate;
                data = new FoodRater.CustomerData(bossData);
                tasteData = bossData.taste_data;
                this.isBoss = true;
            }
            else if (customerInfo.IsThemeCookingBoss)
            {
                StageBossData bossData = ThemeCooking.ThemeCookingManager.Instance.GetBossData(customerInfo.bossId);
                genreRates = bossData.genre_rate;
                data = new FoodRater.CustomerData(bossData);
                tasteData = bossData.taste_data;
                this.isBoss = true;
            }
            else
            {
                StageData stageData = stageManager.GetStageData(customerInfo.currentStageId);
                genreRates = stageData.genre_rate;
                data = new FoodRater.CustomerData(stageData);

                // When the customer straddles two stages, only the satisfaction bounds are blended
                // by stageLerpT. Genre rates and taste rules still come from the current stage
                // alone.
                if (customerInfo.currentStageId != customerInfo.oldStageId)
                {
                    StageData stageDataOld = stageManager.GetStageData(customerInfo.oldStageId);
                    var dataOld = new FoodRater.CustomerData(stageDataOld);
                    data = FoodRater.CustomerData.Lerp(dataOld, data, customerInfo.stageLerpT);
                }

                tasteData = stageData.taste_data;
            }

            // Rates are stored in ten-thousandths: 12000 becomes 1.2.
            this.genrePreferenceCoeffData = Array.ConvertAll(genreRates, (uint i) => (float)i / 10000f);

            // Each taste param is scaled the same way, so 5000 becomes a coefficient of 0.5.
            this.preferenceFlagsData = (from i in tasteData
                                        select new FoodRater.PreferenceFlags(i.element_flgs, (int)i.recipe_id, (float)i.taste_param / 10000f)).ToList<FoodRater.PreferenceFlags>();
            // The entry at index 3 is not a flag rule. Its coefficient becomes the base score, and
            // removing it leaves only rules in the list. Taste data needs at least four entries or
            // this throws.
            this.defaultScore = this.preferenceFlagsData[3].coeff;

            this.preferenceFlagsData.RemoveAt(3);

            // Scales the rule whose index equals the integer value of each taste type key, counted
            // after the removal above. If InitializeStaticParameters has not run, the table is
            // empty and coefficients stay unscaled. Example: taste param 5000 and dislike param
            // 8000 give 0.5 × -0.8 = -0.4.
            foreach (KeyValuePair<STAGE_TASTE_TYPE, float> item in FoodRater.basePreferenceCoeffs)
            {
                this.preferenceFlagsData[(int)item.Key].coeff *= item.Value;
            }

            this.entirelySatisfactoryValue = data.EntirelySatisfactoryValue;
            // Each read of ReferenceValue draws a new random number, so it is read once here and
            // stored.
            this.referenceValue = data.ReferenceValue;

            this.idolId = customerInfo.idolId;
        }

        public float ReferenceValue => referenceValue;

        public float EntirelySatisfactoryValue => entirelySatisfactoryValue;

        private bool IsIdol => idolId != 0;

        /// <summary>
        /// Static so idol satisfaction can be computed without a rater instance.
        /// </summary>
        public static FoodRater.Preference GetPreferenceIdol(RecipeInfo recipe, int idolID)
        {
            foreach (FoodRater.IdolPreferencePredicatePair ppData in FoodRater.ppData)
            {
                if (ppData.predicate(recipe, idolID))
                {
                    return ppData.preference;
                }
            }
            return FoodRater.Preference.DontMind;
        }

        private FoodRater.Preference GetPreferenceIdol(RecipeInfo recipeInfo)
        {
            return FoodRater.GetPreferenceIdol(recipeInfo, this.idolId);
        }

        /// <summary>
        /// Each table is replaced by a new instance rather than cleared, so calling this again does
        /// not hit duplicate keys in Add, and raters built afterwards read the new values.
        /// Threshold index 0 is forced to 0 after loading, so any negative satisfaction falls into
        /// rating 0 whatever the param slots hold.
        /// </summary>
        public static void InitializeStaticParameters(NPCParams param)
        {
            FoodRater.preferenceCoeffIdol = new Dictionary<FoodRater.Preference, float>();
            using (var enumerator = FoodRater.preferenceCoeffIdolParamIndices.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    FoodRater.preferenceCoeffIdol.Add(current.Key, param.param[(int)current.Value] / 10000f);
                }
            }

            FoodRater.preferenceCoeffIdolBoss = new Dictionary<FoodRater.Preference, float>();
            using (var enumerator = FoodRater.preferenceCoeffIdolBossParamIndices.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    FoodRater.preferenceCoeffIdolBoss.Add(current.Key, param.param[(int)current.Value] / 10000f);
                }
            }

            FoodRater.foodRatingThresholds = new float[5];
            using (var enumerator = FoodRater.foodRatingThresholdsParamIndices.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    FoodRater.foodRatingThresholds[(int)current.Key] = param.param[(int)current.Value] / 10000f;
                }
            }
            FoodRater.foodRatingThresholds[0] = 0f;

            FoodRater.basePreferenceCoeffs = new Dictionary<STAGE_TASTE_TYPE, float>();
            using (var enumerator = FoodRater.basePreferenceCoeffParamIndices.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    FoodRater.basePreferenceCoeffs.Add(current.Key, param.param[(int)current.Value] / 10000f);
                }
            }

            // The dislike key does not overlap the favorite and like keys above, so these Add
            // calls do not collide. The leading minus turns the value into a penalty.
            using (var enumerator = FoodRater.baseMinusPreferenceCoeffParamIndices.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    FoodRater.basePreferenceCoeffs.Add(current.Key, -param.param[(int)current.Value] / 10000f);
                }
            }

        }

        /// <summary>
        /// The null and GENRE_NONE checks run only in debug builds. GENRE_NONE only logs and still
        /// indexes the array by its integer value.
        /// </summary>
        private float GetGenrePreferenceCoeffNormal(RECIPE_GENRE genre)
        {
            if (DebugUtil.isDebugBuild)
            {
                if (this.genrePreferenceCoeffData == null)
                {
                    DebugUtil.LogError("preferenceData == null");
                    return 1f;
                }
                if (genre == RECIPE_GENRE.GENRE_NONE)
                {
                    DebugUtil.LogWarning("GENRE == NONE");
                }
            }

            return this.genrePreferenceCoeffData[(int)genre];
        }

        /// <summary>
        /// Starts from defaultScore, adds every rule's score, then floors at 0 so strong dislikes
        /// cannot make the coefficient negative. Example: base 1.0 with rules scoring -0.4, -0.4
        /// and -0.5 sums to -0.3, which clamps to 0.
        /// </summary>
        private float ComputePreferenceFlagsScore(RecipeInfo recipeInfo)
        {
            float num = this.preferenceFlagsData.Aggregate(this.defaultScore, (float total, FoodRater.PreferenceFlags preferenceFlags) => total + preferenceFlags.ComputeScore(recipeInfo));
            return Mathf.Max(0f, num);
        }

        /// <summary>
        /// Genre multiplier times taste score: genre rate 1.2 and score 0.6 give 0.72.
        /// </summary>
        private float GetPreferenceCoeffNormal(RecipeInfo recipeInfo)
        {
            return this.GetGenrePreferenceCoeffNormal(recipeInfo.genre) * this.ComputePreferenceFlagsScore(recipeInfo);
        }

        /// <summary>
        /// Plain idols ignore genre and taste rules entirely; the coefficient depends only on the
        /// preference. Throws KeyNotFoundException if InitializeStaticParameters has not run.
        /// </summary>
        private float GetPreferenceCoeffIdol(RecipeInfo recipeInfo)
        {
            FoodRater.Preference preference = this.GetPreferenceIdol(recipeInfo);
            return FoodRater.preferenceCoeffIdol[preference];
        }

        private float GetPreferenceCoeffIdolBoss(RecipeInfo recipeInfo)
        {
            FoodRater.Preference preference = this.GetPreferenceIdol(recipeInfo);
            return FoodRater.preferenceCoeffIdolBoss[preference] * this.GetPreferenceCoeffNormal(recipeInfo);
        }

        /// <summary>
        /// Idol status is checked before boss status, so a boss that is not an idol uses the normal
        /// path.
        /// </summary>
        public float GetPreferenceCoeff(RecipeInfo recipeInfo)
        {
            if (this.IsIdol)
            {
                if (this.isBoss)
                {
                    return this.GetPreferenceCoeffIdolBoss(recipeInfo);
                }
                return this.GetPreferenceCoeffIdol(recipeInfo);
            }
            else
            {
                return this.GetPreferenceCoeffNormal(recipeInfo);
            }
        }

        /// <summary>
        /// RestaurantWork supplies the recipe's base deliciousness and the coefficient scales it. A
        /// coefficient of 0 makes any recipe worth nothing to this customer.
        /// </summary>
        public float ComputeDeliciousness(RecipeInfo recipe)
        {
            float num = RestaurantWork.Instance.GetRecipeDeliciousness(recipe);
            float preferenceCoeff = this.GetPreferenceCoeff(recipe);
            return preferenceCoeff * num;
        }

        /// <summary>
        /// Centres on the reference value and scales by the entirely satisfactory value. A total of
        /// 150, reference 100 and value 200 give 0.25; totals below the reference give negative
        /// results.
        /// </summary>
        public float ComputeSatisfaction(float totalDeliciousness)
        {
            return (totalDeliciousness - this.referenceValue) / this.entirelySatisfactoryValue;
        }

        /// <summary>
        /// Returns the threshold one index below the rating's integer value. With strictly
        /// ascending thresholds, GetFoodRating maps that value back to rating k: it is not below
        /// threshold[k-1] but is below threshold[k]. If no threshold lies above it, it maps to
        /// Excellent.
        /// </summary>
        private static float ComputeBaseSatisfactionIdol(FoodRater.Preference preference)
        {
            FoodRating foodRating = FoodRater.preferenceToRating[preference];
            int num = (int)(foodRating - 1);

            return FoodRater.foodRatingThresholds[num];
        }

        /// <summary>
        /// The bonus grows linearly with recipe level up to the preference's cap. A Hate recipe at
        /// level 10 adds 0.5; at level 15 the 0.75 is capped to 0.6.
        /// </summary>
        private static float ComputeIncrementalSatisfactionIdolByRecipeLevel(RecipeInfo recipe, FoodRater.Preference preference)
        {
            FoodRater.IdolIncrementalSatisfaction idolIncrementalSatisfaction = FoodRater.idolIncrementalSatisfactionData[preference];
            return Mathf.Min((float)recipe.level * idolIncrementalSatisfaction.incrementalValue, idolIncrementalSatisfaction.max);
        }

        /// <summary>
        /// Base threshold plus level bonus. Does not use any rater's genre, taste or reference
        /// values.
        /// </summary>
        public static float ComputeSatisfactionIdol(RecipeInfo recipe, int idolID)
        {
            FoodRater.Preference preference = FoodRater.GetPreferenceIdol(recipe, idolID);
            return FoodRater.ComputeBaseSatisfactionIdol(preference) + FoodRater.ComputeIncrementalSatisfactionIdolByRecipeLevel(recipe, preference);
        }

        /// <summary>
        /// Returns the index of the first threshold strictly greater than the satisfaction. With
        /// thresholds 0, 0.2, 0.5, 0.8 and 0.9, satisfaction 0.6 returns rating 3 and -0.1 returns
        /// rating 0. A satisfaction of 0.95 passes every threshold and returns Excellent.
        /// </summary>
        public static FoodRating GetFoodRating(float satisfaction)
        {
            for (int i = 0; i < FoodRater.foodRatingThresholds.Length; i++)
            {
                if (satisfaction < FoodRater.foodRatingThresholds[i])
                {
                    return (FoodRating)i;
                }
            }
            return FoodRating.Excellent;
        }

        /// <summary>
        /// Satisfaction bounds for one customer type: the reference is a random range and the
        /// entirely satisfactory value is a single number.
        /// </summary>
        private class CustomerData
        {
            public CustomerData(StageData data)
            {
                this.maxReferenceValue = (float)data.satisfy_hight;
                this.minReferenceValue = (float)data.satisfy_low;
                this.entirelySatisfactoryValue = (float)data.satisfy_max;
            }

            public CustomerData(StageBossData data)
            {
                this.maxReferenceValue = (float)data.satisfy_hight;
                this.minReferenceValue = (float)data.satisfy_low;
                this.entirelySatisfactoryValue = (float)data.satisfy_max;
            }

            public CustomerData(float entirelySatisfactoryValue, float minReferenceValue, float maxReferenceValue)
            {
                this.entirelySatisfactoryValue = entirelySatisfactoryValue;
                this.minReferenceValue = minReferenceValue;
                this.maxReferenceValue = maxReferenceValue;
            }

            public float EntirelySatisfactoryValue => this.entirelySatisfactoryValue;

            /// <summary>
            /// Each read draws a fresh value in the range, so callers that need a stable value must
            /// store it.
            /// </summary>
            public float ReferenceValue => UnityEngine.Random.Range(this.minReferenceValue, this.maxReferenceValue);

            /// <summary>
            /// A t outside 0 to 1 returns one of the inputs unchanged rather than extrapolating.
            /// Example: satisfy_max of 100 and 200 at t 0.25 gives 125.
            /// </summary>
            public static FoodRater.CustomerData Lerp(FoodRater.CustomerData from, FoodRater.CustomerData to, float t)
            {
                if (t <= 0f)
                {
                    return from;
                }
                if (t >= 1f)
                {
                    return to;
                }
                float entirelySatisfactoryValue = Mathf.Lerp(from.entirelySatisfactoryValue, to.entirelySatisfactoryValue, t);
                float maxReferenceValue = Mathf.Lerp(from.maxReferenceValue, to.maxReferenceValue, t);
                float minReferenceValue = Mathf.Lerp(from.minReferenceValue, to.minReferenceValue, t);
                return new FoodRater.CustomerData(entirelySatisfactoryValue, minReferenceValue, maxReferenceValue);
            }

            private float entirelySatisfactoryValue;

            private float minReferenceValue;

            private float maxReferenceValue;
        }

        /// <summary>
        /// One taste rule: a recipe scores coeff once for matching its id and once more for
        /// matching its flag mask.
        /// </summary>
        public class PreferenceFlags
        {
            public PreferenceFlags(uint[] flags, int matchRecipeId, float coeff)
            {
                this.coeff = coeff;
                this.flags = flags.ToList<uint>();
                this.matchRecipeId = matchRecipeId;

                // Bit 0 of the first word marks an all-bits rule. The bit is cleared from the
                // stored copy so it never takes part in the comparison, and recipe flags are
                // expected to leave it clear.
                if ((flags[0] & 1U) != 0U)
                {
                    this.hasFlag = new Predicate<uint[]>(this.HasAllFlags);
                    List<uint> list = this.flags;
                    uint num = 0; // インデックス
                    list[(int)num] &= 4294967294U;
                }
                else
                {
                    this.hasFlag = new Predicate<uint[]>(this.HasAnyFlags);
                }
                // Computed after the mark bit is cleared, so a rule holding only that bit counts
                // as empty and never matches.
                this.noFlags = this.flags.All((uint flag) => flag == 0U);
            }

            /// <summary>
            /// Reads recipeFlags at every index of flags, so the recipe array must be at least as
            /// long.
            /// </summary>
            private bool HasAnyFlags(uint[] recipeFlags)
            {
                if (this.noFlags)
                {
                    return false;
                }
                for (int i = 0; i < this.flags.Count; i++)
                {
                    if ((this.flags[i] & recipeFlags[i]) != 0U)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Counts every overlapping bit across all words rather than testing for one.
            /// </summary>
            private int CountFlagAny(uint[] recipeFlags)
            {
                if (this.noFlags)
                {
                    return 0;
                }
                int num = 0;
                for (int i = 0; i < this.flags.Count; i++)
                {
                    num += BitCounter.BitCount(this.flags[i] & recipeFlags[i]);
                }
                return num;
            }

            /// <summary>
            /// True only when every bit of the rule is present in the recipe; extra recipe bits do
            /// not matter.
            /// </summary>
            private bool HasAllFlags(uint[] recipeFlags)
            {
                if (this.noFlags)
                {
                    DebugUtil.LogWarning("Only ALL flag is set");
                    return false;
                }
                for (int i = 0; i < this.flags.Count; i++)
                {
                    if ((this.flags[i] & recipeFlags[i]) != this.flags[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// The total number of rule bits when all are present, otherwise 0.
            /// </summary>
            private int CountFlagAll(uint[] recipeFlags)
            {
                return this.HasAllFlags(recipeFlags) ? this.flags.Sum((uint flag) => BitCounter.BitCount(flag)) : 0;
            }

            /// <summary>
            /// The length and mark-bit checks only log, and scoring continues either way. The id
            /// match adds 1 before the counter's result, and the sum is multiplied by coeff.
            /// </summary>
            private float ComputeScore(RecipeInfo recipe, Func<uint[], int> flagCounter)
            {
                uint[] array = recipe.element_flgs;
                int num = (recipe.id == this.matchRecipeId) ? 1 : 0;
                if (this.flags.Count != array.Length)
                {
                    DebugUtil.LogError("flags.Length != recipeFlags.Length");
                }
                if ((array[0] & 1U) != 0U)
                {
                    DebugUtil.LogError("recipeFlags has AND flag");
                }
                num += flagCounter(array);
                return (float)num * this.coeff;
            }

            /// <summary>
            /// Uses the any or all test chosen in the constructor and counts a match as 1, so the
            /// score is coeff times 0, 1 or 2.
            /// </summary>
            public float ComputeScore(RecipeInfo recipe)
            {
                return this.ComputeScore(recipe, (uint[] recipeFlags) => this.hasFlag(recipeFlags) ? 1 : 0);
            }

            /// <summary>
            /// Public and mutable so the owning rater can scale it by the taste-type multiplier
            /// after construction.
            /// </summary>
            public float coeff;

            private const uint AND_FLAG = 1U;

            private readonly int matchRecipeId;

            private readonly List<uint> flags;

            private readonly Predicate<uint[]> hasFlag;

            private readonly bool noFlags;
        }

        private struct IdolPreferencePredicatePair
        {
            public Func<RecipeInfo, int, bool> predicate;

            public Preference preference;
        }

        private struct IdolIncrementalSatisfaction
        {
            public float incrementalValue;

            public float max;
        }
    }
}
