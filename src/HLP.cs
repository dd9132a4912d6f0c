/*
 * Sorts soup parts (base, container, utensil and ingredient enum values) into two coarse property
 * sets, red and blue, through overloaded lookups. Each lookup rebuilds small membership lists on
 * every call, tests them in order, and returns a fallback value when the input is in none of them.
 * Random pickers draw any member of each part enum. The save helpers write either soup records as
 * comma-separated rows or a block of text to files named with a local-time prefix, in the
 * application's data folder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class HLP : MonoBehaviour
{
    public enum baseProps {Liquid, Foamy, Thick, Rocks, Ice}
	public enum containerProps {Bowl, Cup, Coconut, Hat}
	public enum utensilProps {Spoon, Ice_cream_scoop, Chopsticks, Fork, Straw}
	public enum ingredientProps {Empty, Flies, Meatballs, Meat_slices, Celery, Mushrooms, Carrot, Poison_mushrooms, Seaweed, Onions, Fish_tail, Shrimp, Mussels, Rice, Noodles, Wontons, Croutons, Candy_cane, Cooked_egg, Orange_wedge, Cocktail_umbrella, Batteries}
	
	/// <summary>
	/// Each red overload returns only its own subset: base gives Liquid or Solid, container gives
	/// Bowl, Bowl_like or Not_bowl, utensil gives Spoon, Spoon_like or Not_spoon, and ingredient
	/// gives the rest.
	/// </summary>
	public enum redProps {Liquid, Solid, Bowl, Bowl_like, Not_bowl, Spoon, Spoon_like, Not_spoon, Meat, Vegetable, Seafood, Grains, Ingredient}
	/// <summary>
	/// Blue values come in pairs, one pair per overload: opacity for bases, crockery for
	/// containers, utensil for utensils, and edibility for ingredients.
	/// </summary>
	public enum blueProps {Not_opaque, Opaque, Crockery, Not_crockery, Utensil, Not_utensil, Edible, Inedible}
	
	
	/// <summary>
	/// Only Rocks and Ice are solid, so Liquid, Foamy and Thick all map to Liquid, even though
	/// Thick counts as Opaque in the blue lookup.
	/// </summary>
	public static redProps PropLookupRed(baseProps input)
	{
		List<baseProps> solids = new List<baseProps>();
		solids.Add(baseProps.Rocks);
		solids.Add(baseProps.Ice);
		
		if(solids.Contains(input)){return redProps.Solid;} else {return redProps.Liquid;}
	}
	/// <summary>
	/// Bowl maps to Bowl and Hat to Not_bowl, while Cup and Coconut fall through to Bowl_like, as
	/// would any container added to the enum later.
	/// </summary>
	public static redProps PropLookupRed(containerProps input)
	{
		List<containerProps> bowl = new List<containerProps>();
		bowl.Add(containerProps.Bowl);
		
		List<containerProps> not_bowl = new List<containerProps>();
		not_bowl.Add(containerProps.Hat);
		
		if(bowl.Contains(input)){return redProps.Bowl;}
		else if(not_bowl.Contains(input)){return redProps.Not_bowl;}
		else {return redProps.Bowl_like;}
	}
	/// <summary>
	/// Chopsticks, Fork and Straw all fall through to Not_spoon.
	/// </summary>
	public static redProps PropLookupRed(utensilProps input)
	{
		List<utensilProps> spoon = new List<utensilProps>();
		spoon.Add(utensilProps.Spoon);
		
		List<utensilProps> spoon_like = new List<utensilProps>();
		spoon_like.Add(utensilProps.Ice_cream_scoop);
		
		if(spoon.Contains(input)){return redProps.Spoon;}
		else if(spoon_like.Contains(input)){return redProps.Spoon_like;}
		else {return redProps.Not_spoon;}
	}
	/// <summary>
	/// Poison_mushrooms is grouped as a vegetable here, while the blue lookup marks it Inedible.
	/// Candy_cane, Cooked_egg, Orange_wedge, Cocktail_umbrella and Batteries are in no list.
	/// </summary>
	public static redProps PropLookupRed(ingredientProps input)
	{
		List<ingredientProps> meat = new List<ingredientProps>();
		meat.Add(ingredientProps.Flies);
		meat.Add(ingredientProps.Meatballs);
		meat.Add(ingredientProps.Meat_slices);
		
		List<ingredientProps> vegetable = new List<ingredientProps>();
		vegetable.Add(ingredientProps.Celery);
		vegetable.Add(ingredientProps.Mushrooms);
		vegetable.Add(ingredientProps.Carrot);
		vegetable.Add(ingredientProps.Onions);
		vegetable.Add(ingredientProps.Poison_mushrooms);
		
		List<ingredientProps> seafood = new List<ingredientProps>();
		seafood.Add(ingredientProps.Seaweed);
		seafood.Add(ingredientProps.Fish_tail);
		seafood.Add(ingredientProps.Shrimp);
		seafood.Add(ingredientProps.Mussels);
		
		List<ingredientProps> grains = new List<ingredientProps>();
		grains.Add(ingredientProps.Rice);
		grains.Add(ingredientProps.Noodles);
		grains.Add(ingredientProps.Wontons);
		grains.Add(ingredientProps.Croutons);
		
		// The checks run in order, so an ingredient listed in two groups gets the first match.
		// Anything in no list, including Empty, falls through to the general Ingredient value.
		if(meat.Contains(input)){return redProps.Meat;}
		else if(vegetable.Contains(input)){return redProps.Vegetable;}
		else if(seafood.Contains(input)){return redProps.Seafood;}
		else if(grains.Contains(input)){return redProps.Grains;}
		else {return redProps.Ingredient;}
	}
	
	
	/// <summary>
	/// Liquid and Foamy are the only bases that come out Not_opaque.
	/// </summary>
	public static blueProps PropLookupBlue(baseProps input)
	{
		List<baseProps> opaque = new List<baseProps>();
		opaque.Add(baseProps.Rocks);
		opaque.Add(baseProps.Ice);
		opaque.Add(baseProps.Thick);
		
		if(opaque.Contains(input)){return blueProps.Opaque;} else {return blueProps.Not_opaque;}
	}
	/// <summary>
	/// Coconut and Hat are Not_crockery.
	/// </summary>
	public static blueProps PropLookupBlue(containerProps input)
	{
		List<containerProps> crockery = new List<containerProps>();
		crockery.Add(containerProps.Bowl);
		crockery.Add(containerProps.Cup);
		
		if(crockery.Contains(input)){return blueProps.Crockery;} else {return blueProps.Not_crockery;}
	}
	/// <summary>
	/// Ice_cream_scoop and Straw are Not_utensil, so the scoop is Spoon_like in red but not a
	/// utensil in blue.
	/// </summary>
	public static blueProps PropLookupBlue(utensilProps input)
	{
		List<utensilProps> utensil = new List<utensilProps>();
		utensil.Add(utensilProps.Spoon);
		utensil.Add(utensilProps.Chopsticks);
		utensil.Add(utensilProps.Fork);
		
		if(utensil.Contains(input)){return blueProps.Utensil;} else {return blueProps.Not_utensil;}
	}
	/// <summary>
	/// Any ingredient outside these three, Empty included, is Edible.
	/// </summary>
	public static blueProps PropLookupBlue(ingredientProps input)
	{
		List<ingredientProps> inedible = new List<ingredientProps>();
		inedible.Add(ingredientProps.Poison_mushrooms);
		inedible.Add(ingredientProps.Cocktail_umbrella);
		inedible.Add(ingredientProps.Batteries);
		
		if(inedible.Contains(input)){return blueProps.Inedible;} else {return blueProps.Edible;}
	}
	
	/// <summary>
	/// The integer Random.Range excludes its upper bound, so for five bases Range(0, 5) yields 0 to
	/// 4. The cast is valid because the enum members take the default values 0 to n-1 in order.
	/// </summary>
	public static baseProps GetRandBase(){return (baseProps)UnityEngine.Random.Range(0, Enum.GetValues(typeof(baseProps)).Length);}
	public static containerProps GetRandContainer(){return (containerProps)UnityEngine.Random.Range(0, Enum.GetValues(typeof(containerProps)).Length);}
	public static utensilProps GetRandUtensil(){return (utensilProps)UnityEngine.Random.Range(0, Enum.GetValues(typeof(utensilProps)).Length);}
	/// <summary>
	/// Ingredient Empty has value 0, so a random ingredient can be Empty. It maps to red Ingredient
	/// and blue Edible.
	/// </summary>
	public static ingredientProps GetRandIngredient(){return (ingredientProps)UnityEngine.Random.Range(0, Enum.GetValues(typeof(ingredientProps)).Length);}
	
	
	
	/// <summary>
	/// This gives the same liquid and solid split as the red base lookup: Liquid, Foamy and Thick
	/// get "_L", and Rocks and Ice get "_S".
	/// </summary>
	public static string GetIngredientSuffix(baseProps input)
	{
		List<baseProps> liquid = new List<baseProps>();
		liquid.Add(baseProps.Liquid);
		liquid.Add(baseProps.Foamy);
		liquid.Add(baseProps.Thick);
		
		if(liquid.Contains(input)){return "_L";} else {return "_S";}
	}
	
	public static void SaveToCSV(List<SoupSystem.SoupProperties> input, string fileName)
	{
		DateTime now = DateTime.Now;
		// The name takes the form dd-MM-yyyy_at_HH-mm-ss__name.csv. Two saves with the same name
		// in the same second resolve to the same path, and the later write overwrites the earlier
		// file.
		fileName = now.ToString("dd-MM-yyyy") + "_at_" + now.ToString("HH-mm-ss") + "__" + fileName + ".csv";
		string path = System.IO.Path.Combine(GetPath(), fileName);
        System.IO.StreamWriter output = new System.IO.StreamWriter(path);
        
        // The header lists the five columns in the same order that each row writes its fields.
        output.WriteLine("[BASE],[CONTAINER],[UTENSIL],[INGREDIENT_A],[INGREDIENT_B]");
		for (int i = 0; i < input.Count; i++)
		{
			// Enum ToString writes member names such as Ice_cream_scoop, which contain no commas,
			// so each row keeps exactly five columns.
			output.WriteLine(input[i].soupBase.ToString() + "," + input[i].soupContainer.ToString() + "," + input[i].soupUtensil.ToString() + "," + input[i].soupIngredientA.ToString() + "," + input[i].soupIngredientB.ToString());
		}
        output.Flush();
        output.Close();
	}
	public static void SaveToText(string input)
	{
		DateTime now = DateTime.Now;
		// Here the file name is fixed as Definition.txt behind the same timestamp prefix, and
		// WriteLine adds a trailing newline.
		string fileName = now.ToString("dd-MM-yyyy") + "_at_" + now.ToString("HH-mm-ss") + "__" +  "Definition.txt";
		string path = System.IO.Path.Combine(GetPath(), fileName);
        System.IO.StreamWriter output = new System.IO.StreamWriter(path);
        
		output.WriteLine(input);
        output.Flush();
        output.Close();
	}
	
	/// <summary>
	/// Both save methods take their folder from here, so changing this one line moves every output
	/// file.
	/// </summary>
	private static string GetPath()
    {
        return Application.dataPath;
    }
}
