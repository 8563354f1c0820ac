/*
 * Shows a soldier model in the info panel that the user can touch and turn. fn_CopyViewSoldier
 * instantiates the soldier prefab under SoldierParent, then InitSetting caches its Animator and,
 * for JU and PAO, four wheel transforms. A quick tap toggles wheel spinning for JU and PAO, or
 * switches other types between idle and a moving animation. Horizontal dragging turns the model
 * around its vertical axis. SoldierScript is null until fn_CopyViewSoldier runs, and the touch
 * handlers read it without a check.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_TouchSoldierAnim : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public GeneralResources ResScript;
    public Transform SoldierParent;
    /// <summary>
    /// Only fn_CopyViewSoldier sets this field, so the InitSetting call made from Start does
    /// nothing while it is still null.
    /// </summary>
    private SoldierScript SoldierScript;
    private Animator Anim;

    private float OrgPoint;

    private bool Down;
    private float StartTime;

    /// <summary>
    /// While this is true, Update turns the four wheel transforms every frame.
    /// </summary>
    private bool Ju_Playing;
    
    private Transform Lun_01;
    private Transform Lun_02;
    private Transform Lun_03;
    private Transform Lun_04;

    // Use this for initialization
    void Start()
    {
        InitSetting();
    }

    void InitSetting()
    {
        Ju_Playing = false;
        if (this.SoldierScript)
        {
            // The Animator is expected on the second child of the soldier root.
            Anim = this.SoldierScript.transform.GetChild(1).GetComponent<Animator>();
            if (this.SoldierScript.soldierType == SoldierScript.SoldierType.JU)
            {
                // The wheels are fetched by fixed child indices, so the JU and PAO prefab
                // hierarchies must keep this child order.
                Lun_01 = Anim.transform.GetChild(2).GetChild(2);
                Lun_02 = Anim.transform.GetChild(2).GetChild(5);

                Lun_03 = Anim.transform.GetChild(2).GetChild(3);
                Lun_04 = Anim.transform.GetChild(2).GetChild(4);
            }
            else if (this.SoldierScript.soldierType == SoldierScript.SoldierType.PAO)
            {
                Lun_01 = Anim.transform.GetChild(2);
                Lun_02 = Anim.transform.GetChild(4);

                Lun_03 = Anim.transform.GetChild(1);
                Lun_04 = Anim.transform.GetChild(3);
            }
        }
    }

    public void fn_CopyViewSoldier(int SoldierId)
    {
        // The prefab array is indexed with the id unchanged here, unlike the icon arrays in the
        // info panels, which subtract 1.
        Transform go = Instantiate(ResScript.SoldierPrefabs[SoldierId], SoldierParent) as Transform;
        this.SoldierScript = go.GetComponent<SoldierScript>();

        InitSetting();

        Vector3 SetPos = Vector3.zero;

        // Each soldier type gets its own local offset so the model sits well in the view; a type
        // not listed stays at the origin.
        switch(this.SoldierScript.soldierType)
        {
            case SoldierScript.SoldierType.QI :
                SetPos = new Vector3(0.12f, 0f, -0.22f);
                break ;
            case SoldierScript.SoldierType.JU :
                SetPos = new Vector3(0f, 0.05f, 0f);
                break ;
            case SoldierScript.SoldierType.MA :
                SetPos = new Vector3(0f, 0f, -0.05f);
                break ;
            case SoldierScript.SoldierType.PAO :
                SetPos = new Vector3(0f, 0.15f, -0.05f);
                // ShapeModule is a struct that refers to the particle system, so setting shapeType
                // on this copy still changes the emitter.
                ParticleSystem.ShapeModule SmokerShape = go.GetChild(1).GetChild(0).GetChild(0).GetComponent<ParticleSystem>().shape;
                SmokerShape.shapeType = ParticleSystemShapeType.HemisphereShell;
                break ;
        }

        go.localPosition = SetPos;
        go.localEulerAngles = Vector3.zero;
        go.localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update()
    {
        if(Ju_Playing)
        {
            // The first pair turns 3 degrees per frame and the second pair 4 degrees, with the two
            // wheels of each pair turning in opposite directions. The step is per frame, not per
            // second.
            Lun_01.Rotate(0f, 0f, 3f);
            Lun_02.Rotate(0f, 0f, -3f);
            Lun_03.Rotate(0f, 0f, 4f);
            Lun_04.Rotate(0f, 0f, -4f);
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
        }
        // Keys 2 and 3 switch the model straight to idle or run.
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            this.SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Idel);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            this.SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Run);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OrgPoint = 0;
        StartTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A press counts as a tap only if the pointer ends under 10 pixels from where it went down
        // and is released within 0.3 seconds. A slower or moving press is left to OnDrag.
        if (Vector2.Distance(Vector2.zero, (eventData.position - eventData.pressPosition)) < 10f && (Time.time - StartTime) < 0.3f)
        {
            if (this.SoldierScript.soldierType == SoldierScript.SoldierType.JU || this.SoldierScript.soldierType == SoldierScript.SoldierType.PAO)
            {
                Ju_Playing = !Ju_Playing;
            }
            else
            {
                // From idle, QI starts RunAttack at speed 0.8, MA runs at 0.8 and other types run
                // at 0.6. From any other state the tap returns the model to idle at normal speed.
                switch (this.SoldierScript.CurAnimState)
                {
                    case SoldierScript.AnimState.Idel:
                        if (this.SoldierScript.soldierType == SoldierScript.SoldierType.QI)
                        {
                            Anim.speed = 0.8f;
                            this.SoldierScript.fn_SetAnimState(SoldierScript.AnimState.RunAttack);
                        }
                        else
                        {
                            if (this.SoldierScript.soldierType == SoldierScript.SoldierType.MA)
                            {
                                Anim.speed = 0.8f;
                            }
                            else
                            {
                                Anim.speed = 0.6f;
                            }
                            this.SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Run);
                        }
                        break;
                    default:
                        Anim.speed = 1f;
                        this.SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Idel);
                        break;
                }
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 curPoint = eventData.delta;
        OrgPoint += curPoint.y;
        // Each pixel of horizontal drag turns the model -0.2 degrees around its local up axis, so
        // a 50-pixel drag to the right gives -10 degrees.
        this.SoldierScript.transform.Rotate(0f, (curPoint.x * -0.2f), 0f);
    }
}
