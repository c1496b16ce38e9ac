using UnityEngine;
using Core.Utils;

public class LaserBeamCollision : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D coll)
    {
        if (Physics2D.autoSimulation == false)
        {
            return;
        }

        if (coll.gameObject.tag == "PEG")
        {
			//hit a peg, lets call the peg to trigger a death
			coll.gameObject.GetComponent<Peg>().StartPegDeath();
        }
        if (coll.gameObject.tag == "WINNER")
        {
            //in a winner basket, send the message to get the next laser round rolling
            Core.Utils.MonoSingleton<GameManager>.Instance.CannonReadyForNextRoundStart();
            GameEvents.SendAllBallsDeadEvent();

            Basket basket = coll.gameObject.GetComponentInParent<Basket>();
            basket.CapturedBall();

            GameObject.Destroy(this.gameObject.transform.parent.gameObject);
        }
        if (coll.gameObject.tag == "Finish")
        {
            //in a bottom, send the message to get the next laser round rolling
            Core.Utils.MonoSingleton<GameManager>.Instance.CannonReadyForNextRoundStart();
            GameEvents.SendAllBallsDeadEvent();
            GameObject.Destroy(this.gameObject.transform.parent.gameObject);
        }
    }
}
