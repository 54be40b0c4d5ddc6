/*
 * Raises the static UnEquip event with this GameObject's name when Remove is called, but only
 * after Initialize has set a handler, and never for the object named Shotgun.
 */
using UnityEngine;


public delegate void CardEquipButtonEvent(string caption);


public class CardEquipButton : MonoBehaviour {

    public static event CardEquipButtonEvent UnEquip;

    private EquipmentHandler equipmentHandler;

    public void Initialize(EquipmentHandler equipmentHandler)
    {
        this.equipmentHandler = equipmentHandler;
    }

    public void Remove()
    {
        print(this.name);
        if (equipmentHandler == null)
            return;


        if(this.name.Equals("Shotgun"))
            return;
   

        if (UnEquip != null)
            UnEquip(this.name);
    }
}
