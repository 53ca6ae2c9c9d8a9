/*
 * Keeps a reusable set of hidden HUDNumber children, all built from one font sheet, so numbers can
 * be shown without creating objects each time. Start fills the pool and only then marks it
 * initialized. GetFromPool throws before that, so early callers should yield on WaitForInit first.
 * A handed-out number is activated, and a returned one is deactivated and appended for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDNumberPool : MonoBehaviour {

    public string element;
    public Texture2D fontSheet;
    public int horCount;
    public int verCount;
    public int count = 10;
    public bool fillOnStart = true;

    private List<HUDNumber> pool = new List<HUDNumber>();

    public bool initalized {
        get;
        private set;
    }
    
    /// <summary>
    /// Digit count for each number, read from the layout element's column count; every created
    /// number is initialized with it.
    /// </summary>
    public int columns {
        get {
            return Master2D.GetColumnCount(element);
        }
    }

    void Start() {
        Initalize();
    }

    private void Initalize() {
        FillPool(count);
        initalized = true;
    }

    private void FillPool(int items) {
        for(int i = 0; i < count; i++){
            Create();
        }
    }

    private void Create() {
        GameObject newElement = new GameObject("digits");
        newElement.layer = gameObject.layer;
        newElement.transform.parent = transform;

        HUDNumber num = newElement.AddComponent<HUDNumber>();
        num.fontSheet = fontSheet;
        num.horCount = horCount;
        num.verCount = verCount;
        num.hideAccces = true;
        num.align = HUDIcon.Align.left;
        num.Initalize(columns);
        GiveToPool(num);
    }

    public void GiveToPool(HUDNumber num) {
        num.gameObject.active = false;
        pool.Add(num);
    }

    public HUDNumber GetFromPool() {
        if(!initalized)
            throw new System.Exception("The 'HUDNumberPool' is not yet initialized, you can wait for it using 'WaitForInit'");

        // An empty pool is refilled with a fresh batch instead of failing, so the pool can grow
        // past count.
        if(pool.Count <= 0)
            FillPool(count);

        HUDNumber num = pool[0];
        pool.Remove(num);
        num.gameObject.active = true;
        return num;
    }

    public Coroutine WaitForInit() {
        return StartCoroutine(DoWait());
    }

    private IEnumerator DoWait() {
        while(!initalized)
            yield return null;
    }
}
