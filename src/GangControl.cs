/*
 * Decides at Start whether this gang plays in the current round: only the gang whose gangIndex
 * equals GangSceneController's currentGangIndex modulo totalGangs is kept, and every other gang
 * destroys itself. In later rounds the kept gang is made stronger.
 */
using UnityEngine;

public class GangControl : MonoBehaviour
{
    public int gangIndex;
    // Start is called before the first frame update
    void Start()
    {
        if(GangSceneController.instance && GangSceneController.instance.totalGangs > 0 && GangSceneController.instance.currentGangIndex % GangSceneController.instance.totalGangs == gangIndex)
        {
            // Integer division gives the round: with 3 gangs and currentGangIndex 7, gang 1 is
            // kept and myTour is 2.
            int myTour = GangSceneController.instance.currentGangIndex / GangSceneController.instance.totalGangs;
            Debug.Log("Tour: " + myTour);
            if (myTour > 0)
            {
                Gunner[] gunnersInGang = GetComponentsInChildren<Gunner>();
                for(int i = 0; i < gunnersInGang.Length; i++)
                {
                    // With the default increase of 0.2, tour 2 multiplies each gunner's damage by
                    // 1.4.
                    gunnersInGang[i].gunDamage *= (1f + myTour * GangSceneController.instance.enemyDamageIncreaseForATour);
                }
                if (TPSGameController.instance)
                {
                    TPSGameController.instance.enemyHealthBoxDropProb += 0.025f * myTour;
                    if(TPSGameController.instance.enemyHealthBoxDropProb > 0.2f)
                    {
                        TPSGameController.instance.enemyHealthBoxDropProb = 0.2f;
                    }
                }
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

   
}
