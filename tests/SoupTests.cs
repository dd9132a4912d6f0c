/*
 * Plays whole games through Play and checks the soup-judging stage: how dishes arrive, rise when
 * accepted or fall when rejected, and fade in, the sounds of a rejected dish, the subtitle naming
 * each dish, and the definition text and files produced after the last judgement. Play.WinGame
 * brings a test to view 4 with the first dish shown, and Play.Judge clicks InitSoupClassification
 * 20 times with a verdict computed from the dish's part names. The helpers here rebuild expected
 * sentences from those same names, which come from the objects under soupRoot in the order base,
 * container, utensil, ingredients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoupTests
{
    /// <summary>
    /// These bases splash on landing and are the ones a colour is checked on.
    /// </summary>
    static readonly string[] LiquidBases = { "base_Liquid", "base_Foamy", "base_Thick" };

    [Fact]
    public void DishesComeOneAtATimeAndAreJudged()
    {
        Play.StartRound();
        // A verdict before the round is won only animates the yes button and plays its sound; no
        // dish rises.
        string shown = Play.Do("click InitSoupClassification true", "wait 1.3");
        Assert.Contains("animation buttonYes: button2", Play.Lines(shown));
        Assert.Contains("sound OneShots: button", Play.Lines(shown));
        Assert.DoesNotContain("Soup_ascend", shown);

        Play.WinRound();
        shown = Play.Do("wait 23", "click initSwitchCam 4", "wait 1");
        Assert.Contains(Play.Lines(shown), l => l.StartsWith("subtitles: "));

        // Accepting lifts the dish: after 1.1 s it has ascended with its sound but no new dish is
        // shown, and 0.2 s later the next one beams in with a new subtitle.
        shown = Play.Do("click InitSoupClassification true", "wait 1.1");
        Assert.Contains("animation buttonYes: button2", Play.Lines(shown));
        Assert.Contains("animation soupRoot: Soup_ascend", Play.Lines(shown));
        Assert.Contains("sound OneShots: ascend", Play.Lines(shown));
        Assert.DoesNotContain("dish ", shown);
        shown = Play.Do("wait 0.2");
        Assert.Contains("sound OneShots: beamIn", Play.Lines(shown));
        Assert.Contains(Play.Lines(shown), l => l.StartsWith("dish base_"));
        Assert.Contains(Play.Lines(shown), l => l.StartsWith("subtitles: "));

        // Rejecting animates the no button, drops the dish and opens both trapdoors.
        shown = Play.Do("click InitSoupClassification false", "wait 1.3");
        Assert.Contains("animation buttonNo: button", Play.Lines(shown));
        Assert.Contains("animation soupRoot: Soup_fall", Play.Lines(shown));
        Assert.Contains("animation trapDoorL: trapdoor_L", Play.Lines(shown));
        Assert.Contains("animation trapDoorR: trapdoor_R", Play.Lines(shown));

        // Dishes are accepted until one holds two ingredients, five parts in all; its two
        // ingredient objects face opposite ways, at 0 and 180 degrees about y.
        for (int i = 0; i < 20 && Play.Parts().Length < 5; i++)
        {
            Play.Do("click InitSoupClassification true", "wait 1.3");
        }
        Assert.Equal(0, Play.Parts()[3].localRotation.eulerAngles.y);
        Assert.Equal(180, Play.Parts()[4].localRotation.eulerAngles.y);
    }

    [Fact]
    public void AfterTheLastDishTheDefinitionIsShownSavedAndTheGameEnds()
    {
        Play.WinGame();
        List<string[]> judged = new List<string[]>();
        // Accepting every dish lets any base, container and utensil through, and the last
        // judgement's text holds the whole definition.
        string shown = Play.Judge(dish => { judged.Add(dish); return true; }).Last();
        Assert.Contains("definitionText: A soup can be either a solid or a liquid.", Play.Lines(shown));
        Assert.Contains("It can be served in anything.", Play.Lines(shown));
        Assert.Contains("It can be eaten using any utensil.", Play.Lines(shown));

        string[] soups = Play.TakeSaved("Soups.csv");
        Assert.Equal("[BASE],[CONTAINER],[UTENSIL],[INGREDIENT_A],[INGREDIENT_B]", soups[0]);
        // Soups.csv holds the header, then one row per accepted dish in judged order; each row is
        // cut after its third comma and each part name after its first underscore, so only base,
        // container and utensil are compared, e.g. Liquid,Bowl,Spoon,Rice,Rice against
        // base_Liquid, container_Bowl, utensil_Spoon gives Liquid,Bowl,Spoon, on both sides.
        Assert.Equal(judged.Select(d => string.Join(",", d.Take(3).Select(p => p.Substring(p.IndexOf('_') + 1))) + ","), soups.Skip(1).Select(r => r.Substring(0, r.IndexOf(',', r.IndexOf(',', r.IndexOf(',') + 1) + 1) + 1)));
        // Definition.txt holds the shown definition split at its newlines.
        Assert.Equal(Play.Soups.definitionText.text.Split('\n'), Play.TakeSaved("Definition.txt"));

        // Six seconds later the end view 6 shows with its button, the fourth ambient source has
        // stopped and the teleporter lights are off again.
        shown = Play.Do("wait 6");
        Assert.StartsWith("view 6,", Play.View(shown));
        Assert.Contains("ui: UI 6, initEndButton", Play.Lines(shown));
        Assert.False(Play.Audio.ambientSources[3].isPlaying);
        Assert.True(Play.Manager.teleporterLights_Off.activeSelf);
        Assert.False(Play.Manager.teleporterLights_On.activeSelf);
    }

    [Fact]
    public void DishPartsFadeInAndLiquidBasesTakeASoupColour()
    {
        Play.StartRound();
        Play.WinRound();
        // The waits land each check just after a dish appears; dishes are accepted until one has a
        // liquid base, whose parts then go from alpha below 0.1, to between 0.1 and 0.9 after 0.3
        // s, to above 0.99 after 0.8 s more.
        Play.Do("wait 8.5");
        for (int i = 0; i < 20 && !LiquidBases.Contains(Play.Dish()[0]); i++)
        {
            Play.Do("click InitSoupClassification true", "wait 1.25");
        }
        Assert.All(Play.Parts(), p => Assert.True(p.GetComponent<Renderer>().material.color.a < 0.1f));
        Play.Do("wait 0.3");
        Assert.All(Play.Parts(), p => Assert.InRange(p.GetComponent<Renderer>().material.color.a, 0.1f, 0.9f));
        Play.Do("wait 0.8");
        Assert.All(Play.Parts(), p => Assert.True(p.GetComponent<Renderer>().material.color.a > 0.99f));

        // With alpha set to 0, the liquid base's colour must be one of its soupFade's soupColors,
        // while every other part stays white.
        Color[] parts = Play.Parts().Select(p => p.GetComponent<Renderer>().material.color).Select(c => new Color(c.r, c.g, c.b, 0)).ToArray();
        Assert.Contains(parts[0], Play.Parts()[0].GetComponent<soupFade>().soupColors);
        Assert.All(parts.Skip(1), c => Assert.Equal(new Color(1, 1, 1, 0), c));

        // A new object with two tinted materials and a soupFade shows that each material is faded
        // in fully while keeping its own red, green and blue.
        GameObject tinted = new GameObject("tinted");
        Material[] tints = { new Material { color = new Color(1, 0, 0, 0) }, new Material { color = new Color(0, 0, 1, 0) } };
        tinted.AddComponent<Renderer>().materials = tints;
        tinted.AddComponent<soupFade>();
        Play.Do("wait 1.1");
        Assert.Equal(new[] { new Color(1, 0, 0, 0), new Color(0, 0, 1, 0) }, tints.Select(m => new Color(m.color.r, m.color.g, m.color.b, 0)));
        Assert.All(tints, m => Assert.True(m.color.a > 0.99f));
    }

    [Fact]
    public void EachRejectedDishFallsWithTheTrashSoundsOfItsPartsAndNothingIsSoup()
    {
        Play.WinGame();
        List<string[]> judged = new List<string[]>();
        // Every dish is rejected; the sounds of each judgement, OneShots left out, must come in
        // this order: trapdoors, fall, a crack for a coconut, a splash for a liquid base or a thud
        // otherwise, then cutlery for a fork or spoon.
        List<string> shown = Play.Judge(dish => { judged.Add(dish); return false; });
        for (int i = 0; i < 20; i++)
        {
            string[] dish = judged[i];
            List<string> trash = new List<string> { "sound Trapdoors: trapdoors", "sound Fall: fall" };
            if (dish[1] == "container_Coconut")
            {
                trash.Add("sound CoconutCrack: coconut");
            }
            trash.Add(LiquidBases.Contains(dish[0]) ? "sound Landing: splash" : "sound Landing: thud");
            if (dish[2] == "utensil_Fork" || dish[2] == "utensil_Spoon")
            {
                trash.Add("sound Cutlery: cutlery");
            }
            Assert.Equal(trash, Play.Lines(shown[i]).Where(l => l.StartsWith("sound ") && !l.StartsWith("sound OneShots")));
        }
        // With nothing accepted the definition is the fixed no-soup message and Soups.csv holds
        // only its header.
        Assert.Equal("Nothing is soup. How sad. :(\n\nVisit <color=#905353FF>http://soup.example/</color> to learn more about our efforts towards a comprehensive theory of soup.", Play.Soups.definitionText.text);
        Assert.Equal(new[] { "[BASE],[CONTAINER],[UTENSIL],[INGREDIENT_A],[INGREDIENT_B]" }, Play.TakeSaved("Soups.csv"));
    }

    /// <summary>
    /// Each case accepts the dishes holding any listed part, so the sentence follows from which
    /// bases, containers or utensils were accepted, e.g. Liquid with Thick gives a flat liquid
    /// while all three liquid bases give just a liquid.
    /// </summary>
    [Theory]
    [InlineData("base_Rocks base_Ice", "A soup is a solid.")]
    [InlineData("base_Liquid", "A soup is a watery liquid.")]
    [InlineData("base_Liquid base_Thick", "A soup is a flat liquid.")]
    [InlineData("base_Liquid base_Foamy base_Thick", "A soup is a liquid.")]
    [InlineData("container_Bowl", "It must be served in a bowl.")]
    [InlineData("container_Cup", "It must be served in a cup.")]
    [InlineData("container_Hat", "It must be served in a hat.")]
    [InlineData("container_Coconut", "It must be served in a coconut.")]
    [InlineData("container_Bowl container_Cup", "It must be served in tableware.")]
    [InlineData("container_Bowl container_Cup container_Coconut", "It must be served in a bowl-like container.")]
    [InlineData("utensil_Spoon", "It must be eaten with a spoon.")]
    [InlineData("utensil_Ice_cream_scoop", "It must be eaten with an ice cream scoop.")]
    [InlineData("utensil_Chopsticks", "It must be eaten with chopsticks.")]
    [InlineData("utensil_Fork", "It must be eaten with a fork.")]
    [InlineData("utensil_Straw", "It must be eaten with a straw.")]
    [InlineData("utensil_Spoon utensil_Ice_cream_scoop", "It must be eaten with something like a spoon.")]
    [InlineData("utensil_Spoon utensil_Chopsticks utensil_Fork", "It must be eaten with a utensil.")]
    public void TheDefinitionNamesTheBaseContainerAndUtensilJudgedSoup(string judgedSoup, string sentence)
    {
        Play.WinGame();
        Play.Judge(dish => dish.Intersect(judgedSoup.Split(' ')).Any());
        Assert.Contains(sentence, Play.Soups.definitionText.text.Split('\n'));
    }

    [Theory]
    [InlineData("Flies Meatballs Meat_slices Seaweed Fish_tail Shrimp Mussels")]
    [InlineData("Celery Mushrooms Carrot Onions Poison_mushrooms Rice Noodles Wontons Croutons")]
    [InlineData("Candy_cane Cooked_egg Orange_wedge Cocktail_umbrella Seaweed Shrimp")]
    [InlineData("Flies Meatballs Meat_slices Celery Mushrooms Carrot Onions Poison_mushrooms Seaweed Fish_tail Shrimp Mussels Rice Noodles Wontons Croutons Candy_cane Cooked_egg Orange_wedge Cocktail_umbrella Batteries")]
    public void TheDefinitionGroupsTheIngredientsJudgedSoupAndTheirSafety(string judgedSoup)
    {
        Play.WinGame();
        List<HLP.ingredientProps> accepted = new List<HLP.ingredientProps>();
        Play.Judge(dish =>
        {
            List<HLP.ingredientProps> slots = Play.Ingredients(dish);
            // A dish is accepted when each ingredient slot is Empty or listed; accepted slots,
            // Empty included, are collected for the expected text.
            bool soup = slots.All(i => i == HLP.ingredientProps.Empty || judgedSoup.Split(' ').Contains(i.ToString()));
            if (soup)
            {
                accepted.AddRange(slots);
            }
            return soup;
        });

        List<string> expected = IngredientSentences(accepted).ToList();
        // No Poison_mushrooms, Cocktail_umbrella or Batteries accepted gives completely edible;
        // the umbrella alone gives might make it inedible; either of the other two gives may
        // contain inedible components.
        if (!accepted.Intersect(new[] { HLP.ingredientProps.Poison_mushrooms, HLP.ingredientProps.Cocktail_umbrella, HLP.ingredientProps.Batteries }).Any())
        {
            expected.Add("A soup must be completely edible.");
        }
        else if (!accepted.Intersect(new[] { HLP.ingredientProps.Poison_mushrooms, HLP.ingredientProps.Batteries }).Any())
        {
            expected.Add("A soup cannot contain anything that might make it inedible.");
        }
        else
        {
            expected.Add("A soup may contain inedible components.");
        }
        // These sentences follow the first three definition lines, which are the base, container
        // and utensil sentences.
        Assert.Equal(expected, Play.Soups.definitionText.text.Split('\n').Skip(3).Take(expected.Count));
    }

    /// <summary>
    /// Per red group: "Any type of" where every member was judged soup, "No types of" where none
    /// was (Empty counts as a general ingredient), "Some types of" otherwise; names joined with
    /// commas and a last "and".
    /// </summary>
    static IEnumerable<string> IngredientSentences(List<HLP.ingredientProps> accepted)
    {
        string[] names = { "meat", "vegetables", "seafood", "grains", "ingredients" };
        HLP.redProps[] groups = { HLP.redProps.Meat, HLP.redProps.Vegetable, HLP.redProps.Seafood, HLP.redProps.Grains, HLP.redProps.Ingredient };
        IEnumerable<HLP.ingredientProps> members = Enum.GetValues<HLP.ingredientProps>().Where(i => i != HLP.ingredientProps.Empty);
        // any marks a group whose non-Empty members were all accepted; none marks a group of which
        // nothing was accepted, and an accepted Empty counts against none for Ingredient.
        bool[] any = groups.Select(g => members.Where(i => HLP.PropLookupRed(i) == g).All(accepted.Contains)).ToArray();
        bool[] none = groups.Select(g => !accepted.Any(i => HLP.PropLookupRed(i) == g)).ToArray();
        // Sentences come in the order Any, Some, No, and each names its groups in the order of
        // names.
        foreach ((string start, Func<int, bool> chosen) in new (string, Func<int, bool>)[] { ("Any type of ", i => any[i]), ("Some types of ", i => !any[i] && !none[i]), ("No types of ", i => none[i]) })
        {
            List<string> chosenNames = Enumerable.Range(0, 5).Where(chosen).Select(i => names[i]).ToList();
            if (chosenNames.Count > 0)
            {
                // One name stands alone; two give "a and b"; three give "a, b and c", e.g. "Any
                // type of meat, seafood and grains can be put in soup."
                string joined = chosenNames.Count == 1 ? chosenNames[0] : string.Join(", ", chosenNames.Take(chosenNames.Count - 1)) + " and " + chosenNames.Last();
                yield return start + joined + " can be put in soup.";
            }
        }
    }

    [Fact]
    public void EachDishIsNamedInItsSubtitleAndTheTwentyHoldEveryMember()
    {
        Play.WinGame();
        List<string> shownParts = new List<string>();
        Play.Judge(dish =>
        {
            // Each subtitle is checked while its dish is shown, before the verdict; base,
            // container, utensil and both ingredient slots are recorded, so every enum member,
            // Empty included, must appear across the 20 dishes.
            Assert.Contains("subtitles: " + Subtitle(dish), Play.Lines(Game.Display()));
            shownParts.AddRange(dish.Take(3).Concat(Play.Ingredients(dish).Select(i => "ing_" + i)));
            return true;
        });
        IEnumerable<string> members = Enum.GetNames<HLP.baseProps>().Select(n => "base_" + n)
            .Concat(Enum.GetNames<HLP.containerProps>().Select(n => "container_" + n))
            .Concat(Enum.GetNames<HLP.utensilProps>().Select(n => "utensil_" + n))
            .Concat(Enum.GetNames<HLP.ingredientProps>().Select(n => "ing_" + n));
        Assert.Empty(members.Except(shownParts));
    }

    /// <summary>
    /// "A liquid", "A foamy/thick liquid", "A frozen liquid" or "Rocks"; then the ingredients, with
    /// "a" or "an" for the singular ones, one alone or two joined by "and", one named once when
    /// both slots hold it; then the container and the utensil.
    /// </summary>
    static string Subtitle(string[] dish)
    {
        string soupBase = dish[0].Substring(5);
        // Liquid, Ice and Rocks have their own wording; Foamy and Thick become "A foamy liquid"
        // and "A thick liquid".
        string sentence = soupBase == "Liquid" ? "A liquid" : soupBase == "Ice" ? "A frozen liquid" : soupBase == "Rocks" ? "Rocks" : "A " + soupBase.ToLower() + " liquid";
        List<HLP.ingredientProps> slots = Play.Ingredients(dish).Where(i => i != HLP.ingredientProps.Empty).ToList();
        // Empty slots are dropped first; two equal ingredients are named once with no article,
        // e.g. two Rice give "with rice".
        if (slots.Count == 2 && slots[0] == slots[1])
        {
            sentence += " with " + Words(slots[0].ToString());
        }
        else if (slots.Count > 0)
        {
            // Otherwise each ingredient takes its article, e.g. Fish_tail and Rice give "with a
            // fish tail and rice".
            sentence += " with " + string.Join(" and ", slots.Select(i => Article(i) + Words(i.ToString())));
        }
        string utensil = Words(dish[2].Substring(8));
        // Substring strips the utensil_ and container_ prefixes; the container always takes "a",
        // while chopsticks take no article and the ice cream scoop "an", e.g. "served in a cup
        // with chopsticks."
        return sentence + " served in a " + Words(dish[1].Substring(10)) + " with " + (utensil == "chopsticks" ? "" : utensil == "ice cream scoop" ? "an " : "a ") + utensil + ".";
    }

    static string Article(HLP.ingredientProps ingredient)
    {
        // Only these five ingredients take an article; every other one takes none.
        switch (ingredient)
        {
            case HLP.ingredientProps.Fish_tail:
            case HLP.ingredientProps.Candy_cane:
            case HLP.ingredientProps.Cooked_egg:
            case HLP.ingredientProps.Cocktail_umbrella:
                return "a ";
            case HLP.ingredientProps.Orange_wedge:
                return "an ";
            default:
                return "";
        }
    }

    static string Words(string name)
    {
        // Fish_tail becomes "fish tail".
        return name.ToLower().Replace('_', ' ');
    }
}
