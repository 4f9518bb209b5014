/*
 * Aims a row of sprites from origin toward target and enables as many as the distance allows.
 * Every 0.5 s it dims all sprites to half alpha and lights the next enabled one in turn.
 */
using UnityEngine;

public class CB_ANVComponent_MovementLine : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer[] m_movementLineSprite;

	private float timer;
	private int currentCount;
	private int movementSpriteCount = 1;

	void Update ()
	{
		timer += Time.deltaTime;
		if (timer > 0.5f) {
			timer = 0f;
			for (int i = 0; i < m_movementLineSprite.Length; i++) {
				m_movementLineSprite [i].color = new Color (1, 1, 1, 0.5f);
			}
			// currentCount wraps modulo the enabled count, so only enabled sprites take the
			// highlight.
			m_movementLineSprite [currentCount].color = Color.white;
			currentCount++;
			currentCount = currentCount % movementSpriteCount;
		}
	}

	public void Set (Vector3 origin, Vector3 target)
	{
		Transform trans = this.transform;
		trans.position = origin;
		// Unity yaw θ faces (sin θ, 0, cos θ). With θ = 90 − atan2(dz, dx) in degrees, that
		// becomes (cos a, 0, sin a), so local +Z points at the target.
		trans.eulerAngles = new Vector3 (0, -Mathf.Rad2Deg * Mathf.Atan2 (target.z - origin.z, target.x - origin.x) + 90f, 0);

		float distance = Vector3.Distance (origin, target);
		movementSpriteCount = 0;
		for (int i = 0; i < m_movementLineSprite.Length; i++) {
			// Sprite i is enabled when distance ≥ 0.4(i+1) + 0.2. Example: distance 1.0 enables
			// sprites 0 (0.6) and 1 (1.0), so the count is 2.
			if (distance >= (i + 1) * 0.4 + 0.2) {
				movementSpriteCount++;
				m_movementLineSprite [i].gameObject.SetActive (true);
			} else {
				m_movementLineSprite [i].gameObject.SetActive (false);
			}
		}
		// Keeping the count at 1 or more stops the modulo in Update from dividing by zero.
		movementSpriteCount = Mathf.Max (movementSpriteCount, 1);
	}
}
