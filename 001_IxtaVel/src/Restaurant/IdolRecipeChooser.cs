/*
 * Picks which serving-table recipe an idol takes. It walks an ordered list of tests from the
 * idol's strongest preference downward and draws at random among the first tier that has any
 * match. When theme cooking is active, each tier is tried first with theme recipes only, so a
 * theme recipe wins within its tier. ChooseCombo uses the same tier walk but only over recipes the
 * idol dislikes or abhors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ThemeCooking;

namespace Restaurant
{
    public class IdolRecipeChooser : IRecipeChooser
    {
        private readonly int idolID;

        public IdolRecipeChooser(int idolID)
        {
            this.idolID = idolID;
        }

        public RecipeInfo Choose(FloorLayout floorLayout, Func<RecipeInfo, float> getPreferenceCoeff)
        {
            var recipes = floorLayout.RecipesOnServingTable;

            // No recipe gives null; a single recipe is returned with no tests and no random draw.
            if (recipes.Count() == 0)
            {
                return null;
            }

            if (recipes.Count() == 1)
            {
                return recipes.First();
            }

            var funcs = new List<Func<RecipeInfo, bool>>();

            // Order matters because the first non-empty filter wins. Example: a liked theme recipe
            // and a liked plain recipe are present, with nothing special or favorite; the
            // liked-and-theme test matches first, so only the theme one can be picked.
            if (ThemeCookingManager.Instance.IsAvailableThemeCooking())
            {
                funcs.Add(recipe => recipe.IsSpeciallyMadeForIdol(this.idolID) && ThemeCookingManager.Instance.IsThemeRecipe(recipe));
                funcs.Add(recipe => recipe.IsSpeciallyMadeForIdol(this.idolID));
                funcs.Add(recipe => recipe.IsFavoriteByIdol(this.idolID) && ThemeCookingManager.Instance.IsThemeRecipe(recipe));
                funcs.Add(recipe => recipe.IsFavoriteByIdol(this.idolID));
                funcs.Add(recipe => recipe.IsLikedByIdol(this.idolID) && ThemeCookingManager.Instance.IsThemeRecipe(recipe));
                funcs.Add(recipe => recipe.IsLikedByIdol(this.idolID));
                funcs.Add(recipe => !recipe.IsDislikedByIdol(this.idolID) && !recipe.IsAbhorByIdol(this.idolID) && ThemeCookingManager.Instance.IsThemeRecipe(recipe));
                funcs.Add(recipe => !recipe.IsDislikedByIdol(this.idolID) && !recipe.IsAbhorByIdol(this.idolID));
                funcs.Add(recipe => recipe.IsDislikedByIdol(this.idolID) && ThemeCookingManager.Instance.IsThemeRecipe(recipe));
                funcs.Add(recipe => recipe.IsDislikedByIdol(this.idolID));
                // Abhorred recipes appear here only together with the theme test; an abhorred
                // plain recipe is reached only by the final fallback.
                funcs.Add(recipe => recipe.IsAbhorByIdol(this.idolID) && ThemeCookingManager.Instance.IsThemeRecipe(recipe));
            }
            else
            {
                funcs.Add(recipe => recipe.IsSpeciallyMadeForIdol(this.idolID));
                funcs.Add(recipe => recipe.IsFavoriteByIdol(this.idolID));
                funcs.Add(recipe => recipe.IsLikedByIdol(this.idolID));
                // Neither disliked nor abhorred.
                funcs.Add(recipe => !recipe.IsDislikedByIdol(this.idolID) && !recipe.IsAbhorByIdol(this.idolID));
                funcs.Add(recipe => recipe.IsDislikedByIdol(this.idolID));
            }

            foreach (var func in funcs)
            {
                var filtered = recipes.Where(func);
                if (filtered.Count() != 0)
                {
                    return filtered.RandomElement();
                }
            }


            // Reached only when no test matched, for example when every recipe is abhorred and
            // matches no earlier test; the draw then covers all recipes.
            return recipes.RandomElement();
        }

        public RecipeInfo ChooseCombo(FloorLayout floorLayout, Func<RecipeInfo, float> getPreferenceCoeff, IEnumerable<RecipeInfo> eatenRecipes, float attenuationCoeff)
        {
            var recipes = floorLayout.RecipesOnServingTable;
            // Only recipes the idol dislikes or abhors stay in play; the null and single-recipe
            // checks below count this narrowed set.
            recipes = recipes.Where(recipe => recipe.IsDislikedByIdol(idolID) || recipe.IsAbhorByIdol(idolID));

            if (recipes.Count() == 0)
            {
                return null;
            }

            if (recipes.Count() == 1)
            {
                return recipes.First();
            }

            var funcs = new Func<RecipeInfo, bool>[]
            {
                (recipe) => recipe.IsSpeciallyMadeForIdol(this.idolID),
                (recipe) => recipe.IsFavoriteByIdol(this.idolID),
                (recipe) => recipe.IsLikedByIdol(this.idolID),
            };

            foreach (var func in funcs)
            {
                var filtered = recipes.Where(func);
                if (filtered.Count() != 0)
                {
                    return filtered.RandomElement();
                }
            }

            // When none of the narrowed recipes is specially made, favorite or liked, any of them
            // can be drawn.
            return recipes.RandomElement();
        }
    }
}
