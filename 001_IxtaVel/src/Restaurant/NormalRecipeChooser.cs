/*
 * Chooses a recipe for an ordinary customer by passing the serving-table recipes through a chain
 * of narrowing steps. It stops as soon as one recipe remains and otherwise draws at random from
 * what is left. One step may keep only the restaurant's popular recipes, and another keeps the
 * best or second-best group by preference coefficient. ChooseCombo scales each coefficient down by
 * how often that recipe was already eaten. Probabilities come from NPC parameters read as chances
 * out of 10000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ThemeCooking;
using UnityEngine;

namespace Restaurant
{
    public class NormalRecipeChooser : IRecipeChooser
    {
        /// <summary>
        /// Shared instance; the class holds no instance fields, so one object can serve all
        /// callers.
        /// </summary>
        public static NormalRecipeChooser Instance = new NormalRecipeChooser();

        static IEnumerable<RecipeInfo> GetHighlyRecommendedRecipes(IEnumerable<RecipeInfo> recipes)
        {
            // Without popular ids nothing is recommended, and the empty result makes the caller
            // keep all recipes.
            if (RestaurantWork.Instance.PopularRecipes == null || RestaurantWork.Instance.PopularRecipes.Length == 0)
            {
                return new RecipeInfo[0];
            }

            var array = RestaurantWork.Instance.PopularRecipes;

            var popularReceipes = array.Select(i => RestaurantWork.Instance.GetRecipeInfo(i));
           
            // Intersect keeps only serving-table recipes also found among the popular ones, using
            // RecipeInfo's default equality, and drops duplicates.
            return recipes.Intersect(popularReceipes);
        }

        static IEnumerable<RecipeInfo> ChooseRecipesByPreferenceCoeff(IEnumerable<RecipeInfo> recipes, Func<RecipeInfo, float> getPreferenceCoeff)
        {
            // Recipes with the same coefficient form one group. The query is deferred, so each
            // Count, ElementAt or First below runs the grouping again and calls getPreferenceCoeff
            // again.
            var filteredRecipesByPrefCoeff = recipes.GroupBy(recipe => getPreferenceCoeff(recipe));

            if (filteredRecipesByPrefCoeff.Count() == 1)
            {
                return filteredRecipesByPrefCoeff.First();
            }

            filteredRecipesByPrefCoeff = filteredRecipesByPrefCoeff.OrderByDescending(i => i.Key);
            // If the runner-up group scores below 1, the best group is always kept; otherwise the
            // runner-up can still be picked.
            if (filteredRecipesByPrefCoeff.ElementAt(1).Key < 1)
            {
                return filteredRecipesByPrefCoeff.First();
            }

            int prefAbhorProb = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_TASTE_ABHOR_PARAM);
            // Random.Range with int bounds excludes the maximum, so a parameter of 3000 keeps the
            // best group in 30% of draws and the second group in 70%. Example: coefficients 1.5,
            // 1.2 and 0.8 form three groups; 1.2 is not below 1, so the roll decides between 1.5
            // and 1.2, and the 0.8 group is never returned.
            if (UnityEngine.Random.Range(0, 10000) < prefAbhorProb)
            {
                return filteredRecipesByPrefCoeff.First();
            }

            return filteredRecipesByPrefCoeff.ElementAt(1);
        }

        static IEnumerable<RecipeInfo> ChooseRecipesByPreferenceCoeffOnThemeCooking(IEnumerable<RecipeInfo> recipes, Func<RecipeInfo, float> getPreferenceCoeff)
        {
            // Runs the same steps as ChooseRecipesByPreferenceCoeff but over theme recipes only;
            // with no theme recipe on the table, all recipes go through the plain version.
            var themeRecipes = ThemeCookingManager.Instance.GetThemeRecipes(recipes);
            if (themeRecipes.Count() > 0)
            {
                var filteredRecipesByPrefCoeff = themeRecipes.GroupBy(recipe => getPreferenceCoeff(recipe));

                if (filteredRecipesByPrefCoeff.Count() == 1)
                {
                    return filteredRecipesByPrefCoeff.First();
                }

                filteredRecipesByPrefCoeff = filteredRecipesByPrefCoeff.OrderByDescending(i => i.Key);
                if (filteredRecipesByPrefCoeff.ElementAt(1).Key < 1)
                {
                    return filteredRecipesByPrefCoeff.First();
                }

                int prefAbhorProb = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_TASTE_ABHOR_PARAM);
                if (UnityEngine.Random.Range(0, 10000) < prefAbhorProb)
                {
                    return filteredRecipesByPrefCoeff.First();
                }

                return filteredRecipesByPrefCoeff.ElementAt(1);
            }
            else
            {
                return ChooseRecipesByPreferenceCoeff(recipes, getPreferenceCoeff);
            }
        }

        static IEnumerable<RecipeInfo> ChooseRecipesByHighlyRecommended(IEnumerable<RecipeInfo> recipes, FloorLayout floorLayout)
        {
            var work = RestaurantWork.Instance;
            // Each early return hands back the input unchanged, so this step never empties the
            // set.
            if (!work.IsPopular)
            {
                return recipes;
            }

            IEnumerable<RecipeInfo> recipesFilteredByPopular = GetHighlyRecommendedRecipes(recipes);
            if (recipesFilteredByPopular.Count() == 0)
            {
                return recipes;
            }

            int popularSelectProb = work.getNPCParamRate(IxtaVel.NPC_PARAM_RATE_KIND.NPRK_NPC_CHOICE_VOUGE);
            // The rate is a chance out of 10000 of narrowing to the popular recipes.
            if (UnityEngine.Random.Range(0, 10000) < popularSelectProb)
            {
                return recipesFilteredByPopular;
            }

            return recipes;
        }

        static RecipeInfo Choose(IEnumerable<RecipeInfo> recipes, Func<IEnumerable<RecipeInfo>, IEnumerable<RecipeInfo>>[] narrowers)
        {
            // The counts are checked before any narrowing, so the steps always receive at least
            // two recipes.
            if (recipes.Count() == 0)
            {
                return null;
            }

            if (recipes.Count() == 1)
            {
                return recipes.First();
            }

            foreach (var narrow in narrowers)
            {
                // Each step gets the previous step's output; a single survivor ends the chain at
                // once, skipping later steps and their random rolls.
                recipes = narrow(recipes);
            
                if (recipes.Count() == 1)
                {
                    return recipes.First();
                }
            }

            // More than one recipe survives all steps, for example several tied for the top
            // coefficient.
            return recipes.RandomElement();
        }

        public RecipeInfo Choose(FloorLayout floorLayout, Func<RecipeInfo, float> getPreferenceCoeff)
        {
            // テーマメニュー登場中は普通メニュー選択の処理でテーマメニューのみ提供する
            if (ThemeCookingManager.Instance.IsAvailableThemeCooking())
            {
                var functors = new Func<IEnumerable<RecipeInfo>, IEnumerable<RecipeInfo>>[]
                {
                (IEnumerable<RecipeInfo> recipes) => ChooseRecipesByPreferenceCoeffOnThemeCooking(recipes, getPreferenceCoeff),
                };

                var choice = floorLayout.RecipesOnServingTable;
                return Choose(choice, functors);
            }
            // 通常のメニューを選択する処理
            else
            {
                // Popularity runs before preference, so the preference groups are formed only from
                // what the popularity step left.
                var funcs = new Func<IEnumerable<RecipeInfo>, IEnumerable<RecipeInfo>>[]
                {
                    (IEnumerable<RecipeInfo> recipes) => ChooseRecipesByHighlyRecommended(recipes, floorLayout),
                    (IEnumerable<RecipeInfo> recipes) => ChooseRecipesByPreferenceCoeff(recipes, getPreferenceCoeff),
                };

                var choice = floorLayout.RecipesOnServingTable;
                return Choose(choice, funcs);
            }
        }

        Dictionary<int, float> GetRecipeIdToAttenuationCoeffDictionary(IEnumerable<RecipeInfo> eatenRecipes, float attenuationCoeff)
        {
            var ret = new Dictionary<int, float>();
            // A coefficient of 1 would make every factor 1, so an empty map gives the same result,
            // since missing ids read as 1 in ChooseCombo.
            if (attenuationCoeff == 1)
            {
                return ret;
            }

            var recipeGroupByID = eatenRecipes.GroupBy(recipe => recipe.id);
            foreach (var recipeGroup in recipeGroupByID)
            {
                // The factor is attenuationCoeff raised to the number of times the id was eaten:
                // with 0.5 and two servings it is 0.25.
                ret.Add(recipeGroup.Key, Mathf.Pow(attenuationCoeff, recipeGroup.Count()));
            }

            return ret;
        }

        public RecipeInfo ChooseCombo(FloorLayout floorLayout, Func<RecipeInfo, float> getPreferenceCoeff, IEnumerable<RecipeInfo> eatenRecipes, float attenuationCoeff)
        {
            var recipeIdToAttenuationCoeff = GetRecipeIdToAttenuationCoeffDictionary(eatenRecipes, attenuationCoeff);
            // Recipes never eaten keep factor 1, so their preference coefficient is unchanged.
            Func<RecipeInfo, float> getAttenuationCoeff = recipe => (!recipeIdToAttenuationCoeff.ContainsKey(recipe.id)) ? 1 : recipeIdToAttenuationCoeff[recipe.id];
            // Example: preference 1.2 with one serving eaten and attenuation 0.5 gives 0.6, so an
            // uneaten recipe at 1.0 now ranks above it.
            Func<RecipeInfo, float> getAttenuatedPreferenceCoeff = recipe => getAttenuationCoeff(recipe) * getPreferenceCoeff(recipe);
            
            // テーマメニュー登場中は普通メニュー選択の処理でテーマメニューのみ提供する
            if (ThemeCookingManager.Instance.IsAvailableThemeCooking())
            {
                var functors = new Func<IEnumerable<RecipeInfo>, IEnumerable<RecipeInfo>>[]
                {
                (IEnumerable<RecipeInfo> recipes) => ChooseRecipesByPreferenceCoeffOnThemeCooking(recipes, getAttenuatedPreferenceCoeff),
                };

                var choice = floorLayout.RecipesOnServingTable;
                return Choose(choice, functors);
            }
            else
            {
                // Unlike Choose, this branch has no popularity step; only the attenuated
                // preference step narrows the set.
                var functors = new Func<IEnumerable<RecipeInfo>, IEnumerable<RecipeInfo>>[]
                {
                    (IEnumerable<RecipeInfo> recipes) => ChooseRecipesByPreferenceCoeff(recipes, getAttenuatedPreferenceCoeff),
                };

                var choice = floorLayout.RecipesOnServingTable;
                return Choose(choice, functors);
            }
        }
    }
}
