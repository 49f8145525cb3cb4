/*
 * A fired ball flies straight ahead and despawns after 0.9 seconds. Only its first collision
 * counts: the enemy side bounces it back and loses the game, and a tower layer removes the bottom
 * layer and checks for the win.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
	public float fireSpeed;

    private Rigidbody rb;
	private bool alreadyHits;

	// Start is called before the first frame update
	void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.velocity = new Vector3(0, 0, fireSpeed);

        Destroy(gameObject, 0.9f);
    }

    // Update is called once per frame
    void Update()
    {

    }

	private void OnCollisionEnter(Collision collision)
	{
		if (!alreadyHits)
		{
			if (GameController.Instance.Sfx)
			{
				FindObjectOfType<AudioManager>().Play("Hit");
			}

			if (collision.gameObject.tag == "EnemySide")
			{
				rb.velocity = new Vector3(0, 27, -70);

				GameController.Instance.GameOver(false);
			}
			if (collision.gameObject.tag == "TowerLayer")
			{
				Destroy(gameObject);
				GameController.Instance.DestroyLayers(1);

				// This runs after DestroyLayers has advanced the index. With 10 layers, the tenth
				// hit makes the two values equal.
				if (GameController.Instance.BottomLayerIndex == GameController.Instance.LayerCount)
				{
					GameController.Instance.GameOver(true);
				}
			}

			alreadyHits = true;
		}
	}
}
