/*
 * Turns the sprite to face along its spawn zone's horizontal velocity by flipping the x scale.
 * When it has no spawn-zone parent, it plays its animation at double speed while carried by an
 * object tagged Player, and at normal speed once unparented. The spawn zone is read from the
 * parent only once, at Start.
 */
using UnityEngine;

public class Snitch : MonoBehaviour {

    SpecialSpawnZone spawnZone;

    Animator animator;

    Vector3 prevPos = new Vector3();

	// Use this for initialization
	void Start () {

        spawnZone = transform.parent.GetComponent<SpecialSpawnZone>();

        animator = GetComponent<Animator>();

	}
	
	// Update is called once per frame
	void Update () {

        UpdateAnimation();

        prevPos = transform.position;

	}

    void UpdateAnimation()
    {
       

        if (spawnZone != null)
        {

            if (spawnZone.Velocity.x > 0)
            {
                // The scale is flipped only when its sign disagrees with the velocity. This keeps
                // its size, and zero velocity leaves the facing as it was.
                if (transform.localScale.x < 0)
                {
                    Vector3 tempScale = transform.localScale;
                    tempScale.x = -tempScale.x;
                    transform.localScale = tempScale;

                }

            }
            else if (spawnZone.Velocity.x < 0)
            {

                if (transform.localScale.x > 0)
                {
                    Vector3 tempScale = transform.localScale;
                    tempScale.x = -tempScale.x;
                    transform.localScale = tempScale;
                }

            }

        }
        else
        {
            // With a parent that is not tagged Player, the animator speed is left unchanged.
            if (transform.parent != null)
            {
                if (transform.parent.tag == "Player")
                {
                    animator.speed = 2;
                }
            }
            else
            {
                animator.speed = 1;
            }
        }
    }
}
