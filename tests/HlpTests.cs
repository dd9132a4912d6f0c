/*
 * Checks HLP's static helpers directly, without starting a game: the red and blue group lookups
 * for each kind of property, the ingredient suffix chosen by the base, the CSV and text writers
 * read back through Play's saved-file helpers, and the random pickers against each enum's full
 * member list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class HlpTests
{
    [Fact]
    public void RedLookupsNameEachGroupAndFallThrough()
    {
        // The lookup accepts any of the four property enums; these cases cover at least one member
        // per red group, and Empty is the ingredient that falls through to the general Ingredient
        // group.
        Assert.Equal(HLP.redProps.Solid, HLP.PropLookupRed(HLP.baseProps.Ice));
        Assert.Equal(HLP.redProps.Liquid, HLP.PropLookupRed(HLP.baseProps.Thick));
        Assert.Equal(HLP.redProps.Bowl, HLP.PropLookupRed(HLP.containerProps.Bowl));
        Assert.Equal(HLP.redProps.Not_bowl, HLP.PropLookupRed(HLP.containerProps.Hat));
        Assert.Equal(HLP.redProps.Bowl_like, HLP.PropLookupRed(HLP.containerProps.Coconut));
        Assert.Equal(HLP.redProps.Spoon, HLP.PropLookupRed(HLP.utensilProps.Spoon));
        Assert.Equal(HLP.redProps.Spoon_like, HLP.PropLookupRed(HLP.utensilProps.Ice_cream_scoop));
        Assert.Equal(HLP.redProps.Not_spoon, HLP.PropLookupRed(HLP.utensilProps.Straw));
        Assert.Equal(HLP.redProps.Meat, HLP.PropLookupRed(HLP.ingredientProps.Flies));
        Assert.Equal(HLP.redProps.Vegetable, HLP.PropLookupRed(HLP.ingredientProps.Poison_mushrooms));
        Assert.Equal(HLP.redProps.Seafood, HLP.PropLookupRed(HLP.ingredientProps.Mussels));
        Assert.Equal(HLP.redProps.Grains, HLP.PropLookupRed(HLP.ingredientProps.Croutons));
        Assert.Equal(HLP.redProps.Ingredient, HLP.PropLookupRed(HLP.ingredientProps.Empty));
    }

    [Fact]
    public void BlueLookupsNameEachGroupAndFallThrough()
    {
        // Each kind splits into a blue pair; Empty falls through to Edible.
        Assert.Equal(HLP.blueProps.Opaque, HLP.PropLookupBlue(HLP.baseProps.Thick));
        Assert.Equal(HLP.blueProps.Not_opaque, HLP.PropLookupBlue(HLP.baseProps.Foamy));
        Assert.Equal(HLP.blueProps.Crockery, HLP.PropLookupBlue(HLP.containerProps.Cup));
        Assert.Equal(HLP.blueProps.Not_crockery, HLP.PropLookupBlue(HLP.containerProps.Coconut));
        Assert.Equal(HLP.blueProps.Utensil, HLP.PropLookupBlue(HLP.utensilProps.Fork));
        Assert.Equal(HLP.blueProps.Not_utensil, HLP.PropLookupBlue(HLP.utensilProps.Ice_cream_scoop));
        Assert.Equal(HLP.blueProps.Inedible, HLP.PropLookupBlue(HLP.ingredientProps.Batteries));
        Assert.Equal(HLP.blueProps.Edible, HLP.PropLookupBlue(HLP.ingredientProps.Empty));
    }

    [Fact]
    public void IngredientSuffixFollowsTheBase()
    {
        // Thick, a liquid base, gets _L and Rocks, a solid one, gets _S.
        Assert.Equal("_L", HLP.GetIngredientSuffix(HLP.baseProps.Thick));
        Assert.Equal("_S", HLP.GetIngredientSuffix(HLP.baseProps.Rocks));
    }

    [Fact]
    public void SaveToCsvWritesHeaderAndOneRowPerDish()
    {
        // The first dish has Empty in the first ingredient slot, which must still be written by
        // name; the second repeats Rice, which must fill both columns.
        List<SoupSystem.SoupProperties> dishes = new List<SoupSystem.SoupProperties>
        {
            new SoupSystem.SoupProperties(HLP.baseProps.Ice, HLP.containerProps.Hat, HLP.utensilProps.Ice_cream_scoop, HLP.ingredientProps.Empty, HLP.ingredientProps.Fish_tail),
            new SoupSystem.SoupProperties(HLP.baseProps.Liquid, HLP.containerProps.Bowl, HLP.utensilProps.Spoon, HLP.ingredientProps.Rice, HLP.ingredientProps.Rice),
        };

        // Emptying Application.dataPath first lets TakeSaved find exactly one file ending in
        // __HlpCheck.csv; SaveToCSV adds the .csv to the name given.
        Play.ClearSaved();
        HLP.SaveToCSV(dishes, "HlpCheck");

        string[] lines = Play.TakeSaved("HlpCheck.csv");
        Assert.Equal(new[]
        {
            "[BASE],[CONTAINER],[UTENSIL],[INGREDIENT_A],[INGREDIENT_B]",
            "Ice,Hat,Ice_cream_scoop,Empty,Fish_tail",
            "Liquid,Bowl,Spoon,Rice,Rice",
        }, lines);
    }

    [Fact]
    public void SaveToTextWritesTheDefinitionFile()
    {
        Play.ClearSaved();
        // SaveToText takes no name and writes Definition.txt, one file line per newline-separated
        // part.
        HLP.SaveToText("A soup is a liquid.\nIt can be served in anything.");

        Assert.Equal(new[] { "A soup is a liquid.", "It can be served in anything." }, Play.TakeSaved("Definition.txt"));
    }

    [Fact]
    public void RandomMembersAreEveryMemberAndNoOther()
    {
        // Seed 1 with 500 draws per picker shows every member; Distinct then Order makes the draws
        // comparable with Enum.GetValues, so a missing or extra value fails.
        UnityEngine.Random.InitState(1);
        IEnumerable<int> draws = Enumerable.Range(0, 500);

        Assert.Equal(Enum.GetValues<HLP.baseProps>(), draws.Select(_ => HLP.GetRandBase()).Distinct().Order());
        Assert.Equal(Enum.GetValues<HLP.containerProps>(), draws.Select(_ => HLP.GetRandContainer()).Distinct().Order());
        Assert.Equal(Enum.GetValues<HLP.utensilProps>(), draws.Select(_ => HLP.GetRandUtensil()).Distinct().Order());
        Assert.Equal(Enum.GetValues<HLP.ingredientProps>(), draws.Select(_ => HLP.GetRandIngredient()).Distinct().Order());
    }
}
