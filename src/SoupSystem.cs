/*
 * Runs a round of soup judging: it generates a deck of random soups, shows them one at a time as
 * prefab models with a descriptive subtitle, records the player's yes or no verdict, and finally
 * derives a written definition of soup from the accepted ones. Control flows from InitSoupTransfer
 * through CreateStack to NextSoup. Each button press then goes through InitSoupClassification,
 * ClassifyingSoup and DestroySoup, and on to either NextSoup again or AllSoupsClassified once the
 * deck is empty. The nested SoupProperties holds one soup's five choices and their category
 * lookups, and builds its models under the static _soupRoot, which Start must set first.
 * isClassifying and the game manager's flags gate input so a new verdict starts only while no
 * other is in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SoupSystem : MonoBehaviour
{
    /// <summary>
    /// One soup: its base, container, utensil and two ingredient slots, the red and blue category
    /// each maps to through HLP, and the model instances CreateSoup spawns for it. An instance sits
    /// in soupStack until drawn, then moves to isSoupList or notSoupList after the verdict.
    /// </summary>
    public class SoupProperties
    {
        /// <summary>
        /// Enum choices drawn by HLP; ingredient slots may hold HLP.ingredientProps.Empty, which
        /// CreateSoup and updateSubtitles treat as no ingredient at all.
        /// </summary>
        public HLP.baseProps soupBase;
        public HLP.containerProps soupContainer;
        public HLP.utensilProps soupUtensil;
        public HLP.ingredientProps soupIngredientA;
        public HLP.ingredientProps soupIngredientB;

        //colour references
        public HLP.redProps baseRed;
        public HLP.redProps containerRed;
        public HLP.redProps utensilRed;
        public HLP.redProps ingredientARed;
        public HLP.redProps ingredientBRed;

        public HLP.blueProps baseBlue;
        public HLP.blueProps containerBlue;
        public HLP.blueProps utensilBlue;
        public HLP.blueProps ingredientABlue;
        public HLP.blueProps ingredientBBlue;

        //model references
        public GameObject baseObj;
        /// <summary>
        /// These model fields, with baseObj above, are set by CreateSoup; an ingredient field stays
        /// null when its slot is Empty, and any field is null when its prefab fails to load.
        /// </summary>
        public GameObject containerObj;
        public GameObject utensilObj;
        public GameObject ingredientAObj;
        public GameObject ingredientBObj;

        /// <summary>
        /// Stores the five choices and precomputes each one's red and blue category through HLP's
        /// lookup overloads, so later code compares categories without looking them up again; the
        /// model fields stay null until CreateSoup runs.
        /// </summary>
        public SoupProperties(HLP.baseProps _base, HLP.containerProps _container, HLP.utensilProps _utensil, HLP.ingredientProps _ingA,
            HLP.ingredientProps _ingB)
        {
            soupBase = _base;
            soupContainer = _container;
            soupUtensil = _utensil;
            soupIngredientA = _ingA;
            soupIngredientB = _ingB;
            baseRed = HLP.PropLookupRed(_base);
            baseBlue = HLP.PropLookupBlue(_base);
            containerRed = HLP.PropLookupRed(_container);
            containerBlue = HLP.PropLookupBlue(_container);
            utensilRed = HLP.PropLookupRed(_utensil);
            utensilBlue = HLP.PropLookupBlue(_utensil);
            ingredientARed = HLP.PropLookupRed(_ingA);
            ingredientABlue = HLP.PropLookupBlue(_ingA);
            ingredientBRed = HLP.PropLookupRed(_ingB);
            ingredientBBlue = HLP.PropLookupBlue(_ingB);
        }

        /// <summary>
        /// Loads prefabs from a Resources folder by a prefix plus the enum's name, e.g. a Coconut
        /// container loads "container_Coconut", and instantiates each at _soupRoot's position as
        /// its child, so DestroySoup can later clear them all by walking soupRoot's children.
        /// Requires Start to have run so _soupRoot is set.
        /// </summary>
        public void CreateSoup()
        {
            GameObject baseRes = Resources.Load("base_" + soupBase.ToString()) as GameObject;
            GameObject containerRes = Resources.Load("container_" + soupContainer.ToString()) as GameObject;
            GameObject utensilRes = Resources.Load("utensil_" + soupUtensil.ToString()) as GameObject;

            //setting base, container and utensil
            baseObj = AssignPrefab(baseRes, SoupSystem._soupRoot);
            containerObj = AssignPrefab(containerRes, SoupSystem._soupRoot);
            utensilObj = AssignPrefab(utensilRes, SoupSystem._soupRoot);

            //setting ingrredients A and B (if present);
            if (soupIngredientA != HLP.ingredientProps.Empty)
            {
                GameObject ingARes = Resources.Load("ing_" + soupIngredientA.ToString() + HLP.GetIngredientSuffix(soupBase)) as GameObject;

                ingredientAObj = AssignPrefab(ingARes, SoupSystem._soupRoot);
            }

            if (soupIngredientB != HLP.ingredientProps.Empty)
            {
                GameObject ingBRes = Resources.Load("ing_" + soupIngredientB.ToString() + HLP.GetIngredientSuffix(soupBase)) as GameObject;
                
                // The second ingredient goes through AssignPrefabIngB, which spawns it turned 180
                // degrees about Y instead of in ingredient A's orientation.
                ingredientBObj = AssignPrefabIngB(ingBRes, SoupSystem._soupRoot);
            }
        }
    }

    /// <summary>
    /// Number of soups per round; CreateStack builds exactly this many, and the round ends once all
    /// of them have been drawn and judged.
    /// </summary>
    int TOTALSOUPS = 20;

    //animation controls
    Animator soupAnim;
    /// <summary>
    /// These animators, with soupAnim above, are fetched in Start from the public objects;
    /// ClassifyingSoup and InitSoupClassification play named states on them, so those state names
    /// must exist in the controllers.
    /// </summary>
    Animator trapDoorLAnim;
    Animator trapDoorRAnim;
    Animator buttonNoAnim;
    Animator buttonYesAnim;

    /// <summary>
    /// Panel shown at the end of the round and the Text that receives the derived definition;
    /// AllSoupsClassified fills the text, activates the panel and saves the text.
    /// </summary>
    public GameObject definitionGroup;
    public Text definitionText;

    //global game object references
    GameObject gameManager;
    scr_gameManager gameManagerScript;
    scr_audioManager audioManagerScript;

    /// <summary>
    /// Subtitle for the current soup, rebuilt by updateSubtitles on every NextSoup and sent to the
    /// audio manager by setSubtitles.
    /// </summary>
    string soupSubtitle = string.Empty;

    /// <summary>
    /// firstTransfer makes the first NextSoup skip setSubtitles; isClassifying is true from the
    /// start of ClassifyingSoup until the next soup is shown, which blocks a second verdict.
    /// </summary>
    bool firstTransfer = true;
    bool isClassifying = false;
    
    /// <summary>
    /// Static copy of soupRoot so the nested SoupProperties, which holds no reference to this
    /// component, can parent its models; set in Start.
    /// </summary>
    static GameObject _soupRoot;

    /// <summary>
    /// isSoupList and notSoupList collect judged soups by verdict; soupStack holds the undrawn ones
    /// and NextSoup removes from it, so its count reaching zero marks the end of the round.
    /// </summary>
    List<SoupProperties> isSoupList = new List<SoupProperties>();
    List<SoupProperties> notSoupList = new List<SoupProperties>();
    List<SoupProperties> soupStack = new List<SoupProperties>();
    SoupProperties currentSoup;

    public GameObject soupRoot;
    public GameObject trapDoorL;
    public GameObject trapDoorR;
    public GameObject buttonNo;
    public GameObject buttonYes;

    /// <summary>
    /// Largest retry count any CreateStack call has needed, kept across calls for the log line.
    /// </summary>
    int highestCount;

    /// <summary>
    /// Caches the animators and the scripts on the object tagged GameController, so such an object
    /// must exist. This must run before any CreateSoup call, because that method parents its models
    /// to _soupRoot.
    /// </summary>
    void Start()
    {
        _soupRoot = soupRoot;
        soupAnim = soupRoot.GetComponent<Animator>();
        trapDoorLAnim = trapDoorL.GetComponent<Animator>();
        trapDoorRAnim = trapDoorR.GetComponent<Animator>();
        buttonNoAnim = buttonNo.GetComponent<Animator>();
        buttonYesAnim = buttonYes.GetComponent<Animator>();

        gameManager = GameObject.FindWithTag("GameController");
        gameManagerScript = gameManager.GetComponent<scr_gameManager>();
        audioManagerScript = gameManager.GetComponent<scr_audioManager>();
    }

    List<SoupProperties> TestStack()
    {
        List<SoupProperties> temp = new List<SoupProperties>();

        temp.Add(new SoupProperties(HLP.baseProps.Foamy, //foamy base, coconut, chopsticks, candy cane + carrot
                                    HLP.containerProps.Coconut,
                                    HLP.utensilProps.Chopsticks,
                                    HLP.ingredientProps.Candy_cane,
                                    HLP.ingredientProps.Carrot
                                    ));

        temp.Add(new SoupProperties(HLP.baseProps.Ice, //ice base, cup, fork, mushroom + croutons
                                    HLP.containerProps.Cup,
                                    HLP.utensilProps.Fork,
                                    HLP.ingredientProps.Mushrooms, 
                                    HLP.ingredientProps.Croutons
                                    ));

        return temp;
    }

    /// <summary>
    /// Rejection sampling: builds TOTALSOUPS random soups, records every chosen value's enum name
    /// in one flat list, and accepts the batch only when every base, container, utensil and
    /// ingredient name occurs at least once; otherwise it redraws a whole new batch. counter counts
    /// rejected batches, and after the batch that leaves counter at 1001 it gives up and returns
    /// that failing batch, so at most 1002 batches are drawn.
    /// </summary>
    List<SoupProperties> CreateStack()
    {
        int counter = 0;

        while (true)
        {
            List<SoupProperties> temp = new List<SoupProperties>();
            // Holds the names of all 5 × 20 = 100 choices in the batch; the checks below test
            // membership by name, so they depend on the enum member names matching these strings
            // exactly.
            List<string> totalString = new List<string>();

            for (int i = 0; i < TOTALSOUPS; i++)
            {
                HLP.baseProps propBase = HLP.GetRandBase();
                HLP.containerProps propContainer = HLP.GetRandContainer();
                HLP.utensilProps propUtensil = HLP.GetRandUtensil();
                HLP.ingredientProps propIng1 = HLP.GetRandIngredient();
                HLP.ingredientProps propIng2 = HLP.GetRandIngredient();
                
                temp.Add(new SoupProperties(propBase, propContainer, propUtensil, propIng1, propIng2));

                totalString.Add(propBase.ToString());
                totalString.Add(propContainer.ToString());
                totalString.Add(propUtensil.ToString());
                totalString.Add(propIng1.ToString());
                totalString.Add(propIng2.ToString());
            }

            //check for various conditions
            bool containsBase = false;
            bool containsContainer = false;
            bool containsUtensil = false;
            bool containsIngredient = false;

            // Walks each integer from zero up to the ingredient enum's value count, casts it to
            // the enum and requires its name in the batch; the flag is reset to true on each pass,
            // so it ends true only if no name was missing, and the first missing one breaks out
            // with it false. All of these names must fit into the 40 ingredient slots of one
            // batch.
            for(int i = 0; i < System.Enum.GetValues(typeof(HLP.ingredientProps)).Length; i++)
            {
                containsIngredient = true;

                if (!totalString.Contains(((HLP.ingredientProps)i).ToString()))
                {
                    containsIngredient = false;
                    break;
                }
            }
            // Bases, containers and utensils are checked against fixed name lists instead, so a
            // new enum member in those groups is not required here until its name is added.
            if (totalString.Contains("Liquid") &&
                totalString.Contains("Foamy") &&
                totalString.Contains("Thick") &&
                totalString.Contains("Rocks") &&
                totalString.Contains("Ice"))
            {
                containsBase = true;
            }

            if (totalString.Contains("Bowl") &&
                totalString.Contains("Cup") &&
                totalString.Contains("Coconut") &&
                totalString.Contains("Hat"))
            {
                containsContainer = true;
            }

            if (totalString.Contains("Spoon") &&
                totalString.Contains("Ice_cream_scoop") &&
                totalString.Contains("Chopsticks") &&
                totalString.Contains("Fork") &&
                totalString.Contains("Straw"))
            {
                containsUtensil = true;
            }

            if( containsBase &&
                containsContainer &&
                containsUtensil &&
                containsIngredient)
            {
                if (counter > highestCount)
                {
                    highestCount = counter;
                }

                Debug.Log(counter + " iterations -- highest was: " + highestCount);

                return temp;
            }

            if (counter > 1000)
            {
                Debug.Log("No solution");

                return temp;
            }

            counter++;
        }
    }

    /// <summary>
    /// Entry point for a round: draws a fresh deck, replacing whatever soupStack held, then shows
    /// the first soup.
    /// </summary>
    public void InitSoupTransfer()
    {
        soupStack = CreateStack();

        NextSoup();
    }

    /// <summary>
    /// Draws a random remaining soup (Random.Range with int bounds excludes the upper one, giving 0
    /// to Count-1), spawns its models, removes it from the deck and rebuilds its subtitle.
    /// soupStack must not be empty, which ClassifyingSoup checks before scheduling this. It is also
    /// invoked by name from ClassifyingSoup, so renaming it breaks that call.
    /// </summary>
    public void NextSoup()
    {
        int ranSoup = UnityEngine.Random.Range(0, soupStack.Count);

        currentSoup = soupStack[ranSoup];
        currentSoup.CreateSoup();
        soupStack.RemoveAt(ranSoup);

        audioManagerScript.playOneShot(1);

        updateSubtitles();
        // The first soup's subtitle is built but not pushed to the audio manager; from the second
        // soup on, setSubtitles sends it immediately.
        if (firstTransfer)
        {
            firstTransfer = false;
        }
        else
        {
            setSubtitles();
        }

        // Clearing the flag here, after currentSoup is set again, is what reopens input; during
        // the gap after DestroySoup, currentSoup is null.
        isClassifying = false;
    }

    /// <summary>
    /// Coroutine for one verdict, started by name from InitSoupClassification with the verdict as
    /// its argument. It waits 0.2 s before reacting and 0.5 s for the animation, then cleans up;
    /// NextSoup follows 0.5 s later.
    /// </summary>
    IEnumerator ClassifyingSoup(bool input)
    {
        isClassifying = true;

        yield return new WaitForSeconds(0.2f);

        audioManagerScript.turnOffSoupTitles();

        // Accepted soups rise and are kept for the definition; rejected ones drop through the
        // trapdoors.
        if (input)
        {
            isSoupList.Add(currentSoup);
            soupAnim.Play("Soup_ascend");

            audioManagerScript.playOneShot(4);
        }
        else
        {
            notSoupList.Add(currentSoup);

            bool _solid = false;
            bool _coconut = false;
            bool _cutlery = false;

            // notSoupList's last entry is the soup just added, i.e. currentSoup. The three flags
            // tell trashSoup whether it was in a coconut, had a Rocks or Ice base, or was to be
            // eaten with a fork or spoon; e.g. an Ice soup in a Cup with a Fork sends (false,
            // true, true).
            if (notSoupList[(notSoupList.Count - 1)].soupContainer.Equals(HLP.containerProps.Coconut))
                _coconut = true;
            
            if (notSoupList[(notSoupList.Count - 1)].soupBase.Equals(HLP.baseProps.Rocks) || 
                notSoupList[(notSoupList.Count - 1)].soupBase.Equals(HLP.baseProps.Ice))
                _solid = true;
            
            if (notSoupList[(notSoupList.Count - 1)].soupUtensil.Equals(HLP.utensilProps.Fork) ||
                notSoupList[(notSoupList.Count - 1)].soupUtensil.Equals(HLP.utensilProps.Spoon)) 
                _cutlery = true;

            soupAnim.Play("Soup_fall");
            trapDoorLAnim.Play("trapdoor_L");
            trapDoorRAnim.Play("trapdoor_R");

            audioManagerScript.trashSoup(_coconut, _solid, _cutlery);
        }

        // Waits for the ascend or fall animation before the models are destroyed.
        yield return new WaitForSeconds(0.5f);

        DestroySoup();
        
        // soupStack was already decremented in NextSoup, so zero here means the soup just judged
        // was the last one.
        if (soupStack.Count < 1)
        {
            AllSoupsClassified();
        }
        else
        {
            Invoke("NextSoup", 0.5f);
        }
    }

    /// <summary>
    /// Clears the current soup and destroys every child of soupRoot, which covers all models
    /// CreateSoup parented there. Unity's Destroy takes effect at the end of the frame, so the
    /// children stay enumerable during this loop.
    /// </summary>
    void DestroySoup()
    {
        currentSoup = null;

        foreach (Transform child in soupRoot.transform)
        {
            Destroy(child.gameObject);
        }

    }

    /// <summary>
    /// Builds the definition from the accepted soups only: for base, container and utensil it picks
    /// the narrowest sentence that every accepted soup satisfies, sorts ingredient categories into
    /// all, some and none, adds a safety sentence, then shows the text, hands off to the game
    /// manager and saves. Rejected soups do not affect the wording.
    /// </summary>
    void AllSoupsClassified()
    {
        isClassifying = false;

        string baseText;
        string containerText;
        string utensilText;

        string ingOkText = string.Empty;
        string ingBadText = string.Empty;
        string ingMidText = string.Empty;
        string ingEndText = string.Empty;
        string ingNegText = string.Empty;
        string varEndText = string.Empty;

        string linkText = "Visit <color=#905353FF>http://soup.example/</color> to learn more about our efforts towards a comprehensive theory of soup.";
        string safetyText;

        // Flattened properties of every accepted soup; each soup contributes two ingredient
        // entries and two red categories, Empty slots included.
        List<HLP.baseProps> baseList = new List<HLP.baseProps>();
        List<HLP.containerProps> containerList = new List<HLP.containerProps>();
        List<HLP.utensilProps> utensilList = new List<HLP.utensilProps>();
        List<HLP.ingredientProps> ingredientList = new List<HLP.ingredientProps>();

        List<HLP.redProps> ingredientRedList = new List<HLP.redProps>();

        foreach(SoupProperties sp in isSoupList)
        {
            baseList.Add(sp.soupBase);
            containerList.Add(sp.soupContainer);
            utensilList.Add(sp.soupUtensil);
            ingredientList.Add(sp.soupIngredientA);
            ingredientList.Add(sp.soupIngredientB);

            ingredientRedList.Add(sp.ingredientARed);
            ingredientRedList.Add(sp.ingredientBRed);
        }

        bool containsBowl = false;
        bool containsCup = false;
        bool containsHat = false;
        bool containsCoconut = false;
        bool containsSpoon = false;
        bool containsIceCreamScoop = false;
        bool containsChopsticks = false;
        bool containsFork = false;
        bool containsStraw = false;
        bool containsMeat = false;
        bool containsVeggies = false;
        bool containsSeafood = false;
        bool containsGrains = false;
        bool containsFallback = false;
        bool meatMatch = false;
        bool veggieMatch = false;
        bool seafoodMatch = false;
        bool grainsMatch = false;
        bool ingredientMatch = false;
        bool meatWeakMatch = false;
        bool veggieWeakMatch = false;
        bool seafoodWeakMatch = false;
        bool grainsWeakMatch = false;
        bool ingredientWeakMatch = false;
        bool total = false;
        bool onlyHarmless = false;

        // Base wording from which bases occur: none of the liquid kinds means solid; no Rocks or
        // Ice means a liquid, narrowed further, e.g. only Liquid and Foamy gives "is a watery
        // liquid" and only Liquid and Thick gives "is a flat liquid"; a mix of both kinds gives
        // the either wording.
        if (!baseList.Contains(HLP.baseProps.Liquid) &&
            !baseList.Contains(HLP.baseProps.Foamy) &&
            !baseList.Contains(HLP.baseProps.Thick))
        {
            baseText = "is a solid";
        }
        else if (!baseList.Contains(HLP.baseProps.Rocks) &&
                 !baseList.Contains(HLP.baseProps.Ice))
        {
            if (!baseList.Contains(HLP.baseProps.Thick))
            {
                baseText = "is a watery liquid";
            }
            else if (!baseList.Contains(HLP.baseProps.Foamy))
            {
                baseText = "is a flat liquid";
            }
            else
            {
                baseText = "is a liquid";
            }

        }
        else
        {
            baseText = "can be either a solid or a liquid";
        }

        // Each loop sets its flag true only if every accepted container is that one kind; the
        // first mismatch resets it and stops. An empty list leaves the flag false.
        foreach(HLP.containerProps cp in containerList)
        {
            if (cp == HLP.containerProps.Bowl)
                containsBowl = true;
            else
            {
                containsBowl = false;
                break;
            }
        }

        foreach (HLP.containerProps cp in containerList)
        {
            if (cp == HLP.containerProps.Cup)
                containsCup = true;
            else
            {
                containsCup = false;
                break;
            }
        }

        foreach (HLP.containerProps cp in containerList)
        {
            if (cp == HLP.containerProps.Hat)
                containsHat = true;
            else
            {
                containsHat = false;
                break;
            }
        }

        foreach (HLP.containerProps cp in containerList)
        {
            if (cp == HLP.containerProps.Coconut)
                containsCoconut = true;
            else
            {
                containsCoconut = false;
                break;
            }
        }

        // Falls back from a single container to wider groups: e.g. Bowl and Cup alone give
        // tableware, Bowl and Coconut give bowl-like, and a Hat among mixed containers gives
        // anything.
        if (containsBowl)
        {
            containerText = "It must be served in a bowl";
        }
        else if (containsCup)
        {
            containerText = "It must be served in a cup";
        }
        else if (containsHat)
        {
            containerText = "It must be served in a hat";
        }
        else if (containsCoconut)
        {
            containerText = "It must be served in a coconut";
        }
        else if (!containerList.Contains(HLP.containerProps.Coconut) &&
            !containerList.Contains(HLP.containerProps.Hat))
        {
            containerText = "It must be served in tableware";
        }
        else if (!containerList.Contains(HLP.containerProps.Hat))
        {
            containerText = "It must be served in a bowl-like container";
        }
        else
        {
            containerText = "It can be served in anything";
        }

        // Utensil loops use the same all-match rule.
        foreach (HLP.utensilProps up in utensilList)
        {
            if (up == HLP.utensilProps.Spoon)
                containsSpoon = true;
            else
            {
                containsSpoon = false;
                break;
            }
        }

        foreach (HLP.utensilProps up in utensilList)
        {
            if (up == HLP.utensilProps.Ice_cream_scoop)
                containsIceCreamScoop = true;
            else
            {
                containsIceCreamScoop = false;
                break;
            }
        }

        foreach (HLP.utensilProps up in utensilList)
        {
            if (up == HLP.utensilProps.Chopsticks)
                containsChopsticks = true;
            else
            {
                containsChopsticks = false;
                break;
            }
        }

        foreach (HLP.utensilProps up in utensilList)
        {
            if (up == HLP.utensilProps.Fork)
                containsFork = true;
            else
            {
                containsFork = false;
                break;
            }
        }

        foreach (HLP.utensilProps up in utensilList)
        {
            if (up == HLP.utensilProps.Straw)
                containsStraw = true;
            else
            {
                containsStraw = false;
                break;
            }
        }

        // Same narrowing for utensils: e.g. Spoon and Ice_cream_scoop give "something like a
        // spoon", and Spoon, Fork and Chopsticks give "a utensil". Straw alongside another kind,
        // or Ice_cream_scoop alongside Chopsticks or Fork, gives any utensil.
        if (containsSpoon)
        {
            utensilText = "It must be eaten with a spoon";
        }
        else if (containsIceCreamScoop)
        {
            utensilText = "It must be eaten with an ice cream scoop";
        }
        else if (containsChopsticks)
        {
            utensilText = "It must be eaten with chopsticks";
        }
        else if (containsFork)
        {
            utensilText = "It must be eaten with a fork";
        }
        else if (containsStraw)
        {
            utensilText = "It must be eaten with a straw";
        }
        else if (!utensilList.Contains(HLP.utensilProps.Chopsticks) &&
            !utensilList.Contains(HLP.utensilProps.Fork) &&
            !utensilList.Contains(HLP.utensilProps.Straw))
        {
            utensilText = "It must be eaten with something like a spoon";
        }
        else if (!utensilList.Contains(HLP.utensilProps.Ice_cream_scoop) &&
            !utensilList.Contains(HLP.utensilProps.Straw))
        {
            utensilText = "It must be eaten with a utensil";
        }
        else
        {
            utensilText = "It can be eaten using any utensil";
        }

        // Each ingredient category ends in one of three states. WeakMatch means no accepted
        // ingredient has that red category. Match means the category appears and every listed
        // member of it appears somewhere among the accepted ingredients. Neither means the
        // category appears but a member is missing, which sets the contains flag below; e.g.
        // accepted meatballs and meat slices without flies leave meat in that in-between state.
        if (!ingredientRedList.Contains(HLP.redProps.Meat))
        {
            meatWeakMatch = true;
        }
        else
        {
            if (ingredientList.Contains(HLP.ingredientProps.Flies) &&
               ingredientList.Contains(HLP.ingredientProps.Meatballs) &&
               ingredientList.Contains(HLP.ingredientProps.Meat_slices))
            {
                meatMatch = true;
            }
        }
        
        if (!ingredientRedList.Contains(HLP.redProps.Vegetable))
        {
            veggieWeakMatch = true;
        }
        else
        {
            if (ingredientList.Contains(HLP.ingredientProps.Celery) &&
                ingredientList.Contains(HLP.ingredientProps.Mushrooms) &&
                ingredientList.Contains(HLP.ingredientProps.Carrot) &&
                ingredientList.Contains(HLP.ingredientProps.Onions) &&
                ingredientList.Contains(HLP.ingredientProps.Poison_mushrooms))
            {
                veggieMatch = true;
            }
        }

        if (!ingredientRedList.Contains(HLP.redProps.Seafood))
        {
            seafoodWeakMatch = true;
        }
        else
        {
            if (ingredientList.Contains(HLP.ingredientProps.Seaweed) &&
                ingredientList.Contains(HLP.ingredientProps.Fish_tail) &&
                ingredientList.Contains(HLP.ingredientProps.Shrimp) &&
                ingredientList.Contains(HLP.ingredientProps.Mussels))
            {
                seafoodMatch = true;
            }
        }

        if (!ingredientRedList.Contains(HLP.redProps.Grains))
        {
            grainsWeakMatch = true;
        }
        else
        {
            if (ingredientList.Contains(HLP.ingredientProps.Rice) &&
                ingredientList.Contains(HLP.ingredientProps.Noodles) &&
                ingredientList.Contains(HLP.ingredientProps.Wontons) &&
                ingredientList.Contains(HLP.ingredientProps.Croutons))
            {
                grainsMatch = true;
            }
        }

        if (!ingredientRedList.Contains(HLP.redProps.Ingredient))
        {
            ingredientWeakMatch = true;
        }
        else
        {
            if (ingredientList.Contains(HLP.ingredientProps.Candy_cane) &&
               ingredientList.Contains(HLP.ingredientProps.Cooked_egg) &&
               ingredientList.Contains(HLP.ingredientProps.Orange_wedge) &&
               ingredientList.Contains(HLP.ingredientProps.Cocktail_umbrella) &&
               ingredientList.Contains(HLP.ingredientProps.Batteries))
            {
                ingredientMatch = true;
            }
        }
        
        // The contains flags mark the in-between state, so each category lands in exactly one of
        // the all, some or none sentences.
        if (!meatMatch && !meatWeakMatch)
        {
            containsMeat = true;
        }
        if (!veggieMatch && !veggieWeakMatch)
        {
            containsVeggies = true;
        }
        if (!seafoodMatch && !seafoodWeakMatch)
        {
            containsSeafood = true;
        }
        if (!grainsMatch && !grainsWeakMatch)
        {
            containsGrains = true;
        }
        if (!ingredientMatch && !ingredientWeakMatch)
        {
            containsFallback = true;
        }

        // Joins the Match categories into one English list with commas and a final "and", where
        // each word's prefix depends on which categories come before and after it. E.g. meat and
        // seafood alone yield "Any type of meat and seafood", meat, vegetables and seafood yield
        // "meat, vegetables and seafood", and vegetables with grains yield "vegetables and
        // grains".
        if (meatMatch || veggieMatch || seafoodMatch || grainsMatch || ingredientMatch)
        {
            ingOkText += "Any type of ";
            ingEndText += " can be put in soup.";
            if (meatMatch)
            {
                ingOkText += "meat";
            }

            if (!seafoodMatch && !grainsMatch && !ingredientMatch && meatMatch && veggieMatch)
            {
                ingOkText += " and vegetables";
            }
            else if ((seafoodMatch || grainsMatch || ingredientMatch) && meatMatch && veggieMatch)
            {
                ingOkText += ", vegetables";
            }
            else if (veggieMatch)
            {
                ingOkText += "vegetables";
            }

            if (!grainsMatch && !ingredientMatch && (meatMatch || veggieMatch) && seafoodMatch)
            {
                ingOkText += " and seafood";
            }
            else if ((grainsMatch || ingredientMatch) && (meatMatch || veggieMatch) && seafoodMatch)
            {
                ingOkText += ", seafood";
            }
            else if (seafoodMatch)
            {
                ingOkText += "seafood";
            }

            if (!ingredientMatch && (meatMatch || veggieMatch || seafoodMatch) && grainsMatch)
            {
                ingOkText += " and grains";
            }
            else if (ingredientMatch && (meatMatch || veggieMatch || seafoodMatch) && grainsMatch)
            {
                ingOkText += ", grains";
            }
            else if (grainsMatch)
            {
                ingOkText += "grains";
            }


            if ((meatMatch || veggieMatch || seafoodMatch || grainsMatch) && ingredientMatch)
            {
                ingOkText += " and ingredients";
            }
            else
            {
                if (ingredientMatch)
                {
                    ingOkText += "ingredients";
                }
            }
        }

        // Same joining for categories with no accepted ingredient at all, producing the "No types
        // of ..." sentence.
        if (meatWeakMatch || veggieWeakMatch || seafoodWeakMatch || grainsWeakMatch || ingredientWeakMatch)
        {
            ingBadText += "No types of ";
            ingNegText += " can be put in soup.";
            if (meatWeakMatch)
            {
                ingBadText += "meat";
            }

            if (!seafoodWeakMatch && !grainsWeakMatch && !ingredientWeakMatch && meatWeakMatch && veggieWeakMatch)
            {
                ingBadText += " and vegetables";
            }
            else if ((seafoodWeakMatch || grainsWeakMatch || ingredientWeakMatch) && meatWeakMatch && veggieWeakMatch)
            {
                ingBadText += ", vegetables";
            }
            else if (veggieWeakMatch)
            {
                ingBadText += "vegetables";
            }

            if (!grainsWeakMatch && !ingredientWeakMatch && (meatWeakMatch || veggieWeakMatch) && seafoodWeakMatch)
            {
                ingBadText += " and seafood";
            }
            else if ((grainsWeakMatch || ingredientWeakMatch) && (meatWeakMatch || veggieWeakMatch) && seafoodWeakMatch)
            {
                ingBadText += ", seafood";
            }
            else if (seafoodWeakMatch)
            {
                ingBadText += "seafood";
            }

            if (!ingredientWeakMatch && (meatWeakMatch || veggieWeakMatch || seafoodWeakMatch) && grainsWeakMatch)
            {
                ingBadText += " and grains";
            }
            else if (ingredientWeakMatch && (meatWeakMatch || veggieWeakMatch || seafoodWeakMatch) && grainsWeakMatch)
            {
                ingBadText += ", grains";
            }
            else if (grainsWeakMatch)
            {
                ingBadText += "grains";
            }


            if ((meatWeakMatch || veggieWeakMatch || seafoodWeakMatch || grainsWeakMatch) && ingredientWeakMatch)
            {
                ingBadText += " and ingredients";
            }
            else
            {
                if (ingredientWeakMatch)
                {
                    ingBadText += "ingredients";
                }
            }
        }

        // Same joining for the partly covered categories, producing the "Some types of ..."
        // sentence.
        if (containsMeat || containsVeggies || containsSeafood || containsGrains || containsFallback)
        {
            ingMidText += "Some types of ";
            varEndText += " can be put in soup.";
            if (containsMeat)
            {
                ingMidText += "meat";
            }

            if (!containsSeafood && !containsGrains && !containsFallback && containsMeat && containsVeggies)
            {
                ingMidText += " and vegetables";
            }
            else if ((containsSeafood || containsGrains || containsFallback) && containsMeat && containsVeggies)
            {
                ingMidText += ", vegetables";
            }
            else if (containsVeggies)
            {
                ingMidText += "vegetables";
            }

            if (!containsGrains && !containsFallback && (containsMeat || containsVeggies) && containsSeafood)
            {
                ingMidText += " and seafood";
            }
            else if ((containsGrains || containsFallback) && (containsMeat || containsVeggies) && containsSeafood)
            {
                ingMidText += ", seafood";
            }
            else if (containsSeafood)
            {
                ingMidText += "seafood";
            }

            if (!containsFallback && (containsMeat || containsVeggies || containsSeafood) && containsGrains)
            {
                ingMidText += " and grains";
            }
            else if (containsFallback && (containsMeat || containsVeggies || containsSeafood) && containsGrains)
            {
                ingMidText += ", grains";
            }
            else if (containsGrains)
            {
                ingMidText += "grains";
            }


            if ((containsMeat || containsVeggies || containsSeafood || containsGrains) && containsFallback)
            {
                ingMidText += " and ingredients";
            }
            else
            {
                if (containsFallback)
                {
                    ingMidText += "ingredients";
                }
            }
        }

        // Safety wording: none of Poison_mushrooms, Cocktail_umbrella or Batteries among the
        // accepted ingredients means completely edible; Cocktail_umbrella without the other two
        // gives the second wording; Poison_mushrooms or Batteries gives the third.
        if (!ingredientList.Contains(HLP.ingredientProps.Poison_mushrooms) &&
            !ingredientList.Contains(HLP.ingredientProps.Cocktail_umbrella) &&
            !ingredientList.Contains(HLP.ingredientProps.Batteries))
        {
            total = true;
        }
        else if (!ingredientList.Contains(HLP.ingredientProps.Poison_mushrooms) &&
            !ingredientList.Contains(HLP.ingredientProps.Batteries))
        {
            onlyHarmless = true;
        }

        if (total)
        {
            safetyText = "A soup must be completely edible.";
        }
        else if (onlyHarmless)
        {
            safetyText = "A soup cannot contain anything that might make it inedible.";
        }
        else
        {
            safetyText = "A soup may contain inedible components.";
        }

        // The sentences are finished here, with the joined ingredient texts getting their endings
        // only now; a group that matched nothing stays an empty string.
        baseText = "A soup " + baseText + ".";
        containerText += ".";
        utensilText += ".";

        ingOkText += ingEndText;
        ingMidText += varEndText;
        ingBadText += ingNegText;

        // With no accepted soups, the texts built above are discarded and a fixed message is shown
        // instead; the same link sentence ends both versions.
        if (isSoupList.Count > 0)
        {
            string defText = string.Empty;
            
            defText = defText + baseText + '\n' + containerText + '\n' + utensilText + '\n';
            // Each ingredient sentence is included only when its group is non-empty; since every
            // category lands in one group, between one and three lines appear, in all, some, none
            // order.
            if (meatMatch || veggieMatch || seafoodMatch || grainsMatch || ingredientMatch)
            {
                defText = defText + ingOkText + '\n';
            }
            if (containsMeat || containsVeggies || containsSeafood || containsGrains || containsFallback)
            {
                defText = defText + ingMidText + '\n';
            }
            if (meatWeakMatch || veggieWeakMatch || seafoodWeakMatch || grainsWeakMatch || ingredientWeakMatch)
            {
                defText = defText + ingBadText + '\n';
            }
            
            defText = defText + safetyText + '\n' + '\n' + linkText;

            definitionText.text = defText;
        }
        else
        {
            string defText = string.Empty;

            defText = "Nothing is soup. How sad. :(";

            defText += "\n\n" + linkText;

            definitionText.text = defText;
        }

        // After showing the panel it calls the game manager's end routine, then writes the
        // accepted soups and the text just shown through HLP.
        definitionGroup.SetActive(true);

        gameManagerScript.initEnd();

        HLP.SaveToCSV(isSoupList, "Soups");
        HLP.SaveToText(definitionText.text);
    }

    /// <summary>
    /// Button handler for a verdict: plays the press sound and the pressed button's animation on
    /// every press, but starts ClassifyingSoup only when no verdict is in progress, the game
    /// manager reports isFinished and gameEnd is false. Presses while blocked are animated but
    /// otherwise ignored.
    /// </summary>
    public void InitSoupClassification(bool input)
    {
        audioManagerScript.playOneShot(5);

        if (input)
        {
            buttonYesAnim.Play("button2");
        }
        else
        {
            buttonNoAnim.Play("button");
        }
        if (!isClassifying && gameManagerScript.isFinished && !gameManagerScript.gameEnd)
        {
            StartCoroutine("ClassifyingSoup", input);
        }
    }

    /// <summary>
    /// Builds a sentence describing currentSoup, e.g. an Ice base, Cup, Fork, Mushrooms and
    /// Croutons give "A frozen liquid with mushrooms and croutons served in a cup with a fork."
    /// currentSoup must be set, so this runs in NextSoup right after the draw.
    /// </summary>
    void updateSubtitles()
    {
        string baseText = string.Empty;
        string containerText = string.Empty;
        string utensilText = string.Empty;
        string ingredientAText = string.Empty;
        string ingredientBText = string.Empty;

        soupSubtitle = string.Empty;

        containerText = currentSoup.soupContainer.ToString();
        containerText = containerText.ToLower();

        utensilText = currentSoup.soupUtensil.ToString();
        utensilText = utensilText.ToLower();

        // Turns underscores into spaces by splitting, rejoining with a trailing space after each
        // part and removing the last one, e.g. Ice_cream_scoop becomes "ice cream scoop".
        if (utensilText.Contains("_"))
        {
            string[] temp = utensilText.Split('_');

            utensilText = string.Empty;

            foreach(string s in temp)
            {
                utensilText += s + " ";
            }

            utensilText = utensilText.Remove(utensilText.Length - 1);
        }

        if (currentSoup.soupIngredientA != HLP.ingredientProps.Empty)
        {
            ingredientAText = currentSoup.soupIngredientA.ToString();
            ingredientAText = ingredientAText.ToLower();

            if (ingredientAText.Contains("_"))
            {
                string[] temp = ingredientAText.Split('_');

                ingredientAText = string.Empty;

                foreach (string s in temp)
                {
                    ingredientAText += s + " ";
                }

                ingredientAText = ingredientAText.Remove(ingredientAText.Length - 1);
            }
        }

        if (currentSoup.soupIngredientB != HLP.ingredientProps.Empty)
        {
            ingredientBText = currentSoup.soupIngredientB.ToString();
            ingredientBText = ingredientBText.ToLower();
            
            if (ingredientBText.Contains("_"))
            {
                string[] temp = ingredientBText.Split('_');

                ingredientBText = string.Empty;

                foreach (string s in temp)
                {
                    ingredientBText += s + " ";
                }

                ingredientBText = ingredientBText.Remove(ingredientBText.Length - 1);
            }
        }
        
        // The else branch covers Rocks and keeps the enum's capitalisation because it starts the
        // sentence without an article, e.g. "Rocks with ...".
        if (currentSoup.soupBase == HLP.baseProps.Liquid)
        {
            baseText = currentSoup.soupBase.ToString();
            baseText = baseText.ToLower();
            soupSubtitle = "A " + baseText;
        }
        else if (currentSoup.soupBase == HLP.baseProps.Foamy || currentSoup.soupBase == HLP.baseProps.Thick)
        {
            baseText = currentSoup.soupBase.ToString();
            baseText = baseText.ToLower();
            soupSubtitle = "A " + baseText + " liquid";
        }
        else if (currentSoup.soupBase == HLP.baseProps.Ice)
        {
            soupSubtitle = "A frozen liquid";
        }
        else
        {
            baseText = currentSoup.soupBase.ToString();
            soupSubtitle = baseText;
        }

        // Differing ingredients get an article for the countable ones and are joined with "and";
        // an Empty slot is skipped, so Empty plus Carrot reads " with carrot". Two identical
        // non-Empty ingredients are named once without an article, and two Empty slots add
        // nothing.
        if (currentSoup.soupIngredientA != currentSoup.soupIngredientB)
        {
            soupSubtitle += " with ";
            
            if (currentSoup.soupIngredientA != HLP.ingredientProps.Empty)
            {
                if (currentSoup.soupIngredientA == HLP.ingredientProps.Fish_tail ||
                    currentSoup.soupIngredientA == HLP.ingredientProps.Candy_cane ||
                    currentSoup.soupIngredientA == HLP.ingredientProps.Cooked_egg ||
                    currentSoup.soupIngredientA == HLP.ingredientProps.Cocktail_umbrella)
                {
                    soupSubtitle += "a " + ingredientAText;
                }
                else if(currentSoup.soupIngredientA == HLP.ingredientProps.Orange_wedge)
                {
                    soupSubtitle += "an " + ingredientAText;
                }
                else
                {
                    soupSubtitle += ingredientAText;
                }
            }
            if (currentSoup.soupIngredientB != HLP.ingredientProps.Empty)
            {
                if (currentSoup.soupIngredientA != HLP.ingredientProps.Empty)
                {
                    soupSubtitle += " and ";
                }

                if (currentSoup.soupIngredientB != HLP.ingredientProps.Empty)
                {
                    if (currentSoup.soupIngredientB == HLP.ingredientProps.Fish_tail ||
                        currentSoup.soupIngredientB == HLP.ingredientProps.Candy_cane ||
                        currentSoup.soupIngredientB == HLP.ingredientProps.Cooked_egg ||
                        currentSoup.soupIngredientB == HLP.ingredientProps.Cocktail_umbrella)
                    {
                        soupSubtitle += "a " + ingredientBText;
                    }
                    else if (currentSoup.soupIngredientB == HLP.ingredientProps.Orange_wedge)
                    {
                        soupSubtitle += "an " + ingredientBText;
                    }
                    else
                    {
                        soupSubtitle += ingredientBText;
                    }
                }
            }
        }
        else if (currentSoup.soupIngredientA != HLP.ingredientProps.Empty)
        {
            soupSubtitle += " with ";
            soupSubtitle += ingredientAText;
        }

        soupSubtitle += " served in a " + containerText;

        // Chopsticks take no article and Ice_cream_scoop takes "an"; every other utensil gets "a".
        if (currentSoup.soupUtensil == HLP.utensilProps.Chopsticks)
        {
            soupSubtitle += " with " + utensilText + ".";
        }
        else if(currentSoup.soupUtensil == HLP.utensilProps.Ice_cream_scoop)
        {
            soupSubtitle += " with an " + utensilText + ".";
        }
        else
        {
            soupSubtitle += " with a " + utensilText + ".";
        }
    }

    /// <summary>
    /// Pushes the last built subtitle to the audio manager; NextSoup calls it for every soup after
    /// the first.
    /// </summary>
    public void setSubtitles()
    {
        audioManagerScript.updateSoupTitles(soupSubtitle);
    }

    /// <summary>
    /// Instantiates a loaded prefab at the parent's position with no rotation, parented under it. A
    /// missing Resources asset arrives as null, is logged and yields null, so the caller gets a
    /// null model field instead of an exception.
    /// </summary>
    static GameObject AssignPrefab(GameObject input, GameObject parent)
    {
        if (input == null)
        {
            Debug.Log("Prefab does not exist");
            return null;
        }

        return Instantiate(input, parent.transform.position, Quaternion.identity, parent.transform);
    }

    /// <summary>
    /// Same as AssignPrefab except that the copy is rotated 180 degrees about the Y axis;
    /// CreateSoup uses it only for ingredient B.
    /// </summary>
    static GameObject AssignPrefabIngB(GameObject input, GameObject parent)
    {
        if (input == null)
        {
            Debug.Log("Prefab does not exist");
            return null;
        }

        return Instantiate(input, parent.transform.position, Quaternion.Euler(0, 180, 0), parent.transform);
    }
}
