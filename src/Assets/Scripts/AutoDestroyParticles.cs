using UnityEngine;

public class AutoDestroyParticles : MonoBehaviour
{
	// just attach a prefab on explosion and it will destroy that explosion on the end of the emit
    private ParticleSystem ps;

	// Start is called before the first frame update
	public void Start()
    {
		ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    public void Update()
    {
        // The ps check keeps an object without a ParticleSystem from being destroyed. IsAlive
        // turns false once every particle has died.
        if (ps && !ps.IsAlive())
		{
			Destroy(gameObject);
		}
    }
}
