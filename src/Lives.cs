/*
 * Builds one HUD checkbox per column of the named layout element and uses them as a life counter.
 * SetLives switches on the first boxes up to the given count. It then recenters the element
 * horizontally on the screen around the boxes that are on.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lives : HUDElement
{
    public string element;
    public Texture2D atlas;
    public string atlasBinding;

    HUDCheckbox[] checkBoxes;

    protected override void Start() {
        Initalize();
        base.Start();
    }

    private void Initalize() {
        int count = Master2D.GetColumnCount(element);

        checkBoxes = new HUDCheckbox[count];
        for(int i = 0; i < count; i ++){
            checkBoxes[i] = CreateHUDCheckbox(element, i);
        }

    }

    private HUDCheckbox CreateHUDCheckbox(string element, int colum) {
        GameObject newCheckbox = new GameObject("Checkbox " + colum);
        newCheckbox.layer = gameObject.layer;
        newCheckbox.transform.parent = transform;

        HUDCheckbox checkB = newCheckbox.AddComponent<HUDCheckbox>();

        checkB.startValue = true;
        checkB.atlas = atlas;
        checkB.atlasBinding = atlasBinding;

        HUDIcon.RectangleSettings locations = new HUDIcon.RectangleSettings();
        locations.useElement2D = true;
        locations.element2DName = element;
        locations.getColumn = true;
        locations.column = colum;
        checkB.location = locations;
        return checkB;
    }

    public void SetLives(int lives) {
        int lCount = 0;

        for(int i = 0; i < checkBoxes.Length; i++){
            HUDCheckbox checkBox = checkBoxes[i];
            // Fills from the left: with 5 boxes and 3 lives, boxes 0 to 2 are on and 3 to 4 are
            // off, while zero or negative lives turn all of them off.
            if(lCount < lives){
                checkBox.SetValue(true);
                lCount++;
            }else
                checkBox.SetValue(false);
        }

        CenterLives();

    }

    private void CenterLives() {

        List<Rect> checkRects = new List<Rect>();
        string elementName = checkBoxes[0].GetElement2D();
        foreach(HUDCheckbox cb in checkBoxes){
            if(cb.setting)
                checkRects.Add(cb.GetRect());
        }

        // Moves the shared layout element rather than each box, by the gap between the screen's
        // horizontal middle and the center of the boxes that are on. For example, a screen width
        // of 800 and a center of 350 move it 50 to the right.
        Rect r = Utils.CompoundRect(checkRects);
        Vector2 center = Utils.Center(r);

        float shiftX = Screen.width/2 - center.x;

        Element2D element2D = Master2D.GetElement2D(elementName);

        Rect tweakedRect = element2D.rect;
        tweakedRect.x += shiftX;
        element2D.rect = tweakedRect;
    }

    public override void UpdateAlpha(float alpha) {
        // Alpha updates can arrive before Start has built the boxes.
        if(checkBoxes == null)
            return;
        
        foreach(HUDCheckbox checkBox in checkBoxes){
            checkBox.alpha = alpha;
        }
    }
}
