/*
 * Filled letter tile. Init writes the letter into the text field it inherits.
 */
using TMPro;
using UnityEngine;

public class WotdUITile : BaseUITile
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
    
    public void Init(string letter)
    {
        this.letter.text = letter;
    }
}
