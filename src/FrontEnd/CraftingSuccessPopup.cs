/*
 * Shows a crafted recipe's card view with a title such as "Name Level 2", then activates the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingSuccessPopup : MonoBehaviour
{
    public CardViewManagement view;
    public Text name;

    public void Show(CraftingRecipe recipe)
    {
        name.text = recipe.GetCard().PopupTitle + " Level " + recipe.GetCard().CardLevel;
        view.Initialize(recipe);
        gameObject.SetActive(true);
    }
}
