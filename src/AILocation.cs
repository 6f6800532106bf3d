/*
 * Tracks one ingredient the AI may explore. The full constructor or Init binds the ingredient
 * number n to its DrugSpec and to the company's IngredientProgress. Increment advances that
 * progress by the AI's exploration rate for the ingredient's location type and reports completion.
 * CompareTo orders candidates by value, highest first.
 */
using System;

public class AILocation : IComparable<AILocation>
{
    public int value;

    public bool inProg;

    public int n;

    private DrugSpec ingredient;

    private IngredientProgress progress;

    public AILocation()
    {
    }

    public AILocation(DrugSpec ingredient, int value, CompanyData companyData)
    {
        this.ingredient = ingredient;
        n = ingredient.ingredientNumber;
        this.value = value;
        progress = companyData.research.GetIngredientProgressByNumber(n);
    }

    /// <summary>
    /// Rebuilds both references from the stored number n, for an instance made with the empty
    /// constructor. Increment and projectSize need them set.
    /// </summary>
    public void Init(CompanyData companyData)
    {
        ingredient = Backbone.instance.currentGame.ingredientsByNumber[n];
        progress = companyData.research.GetIngredientProgressByNumber(n);
    }

    public void Assign()
    {
        inProg = true;
    }

    public bool Increment(string aiName)
    {
        if (progress.Increment(DrugListItem.GetExplorationProgress(ingredient.location.type, aiName)))
        {
            return true;
        }
        return false;
    }

    public DrugSpec GetIngredient()
    {
        return ingredient;
    }

    public int projectSize
    {
        get
        {
            return ingredient.projectSize;
        }
    }

    public float GetProgressFloat()
    {
        return progress.GetProgressFloat();
    }

    /// <summary>
    /// Higher value sorts first, so after List.Sort the best candidate sits at index 0.
    /// </summary>
    public int CompareTo(AILocation other)
    {
        if (value > other.value)
        {
            return -1;
        }
        if (value < other.value)
        {
            return 1;
        }
        return 0;
    }
}
