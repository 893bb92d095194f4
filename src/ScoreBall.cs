/*
 * A pooled sprite that flies from a point to the on-screen score position and pulses the score
 * text when it arrives. NewScoreBall makes an inactive instance, and Run activates it with a
 * random offset, delay and heading. Update then steers it toward the score and, once it passes the
 * score's height, returns it to the pool and triggers a shared, rate-limited pulse.
 */
using UnityEngine;

public class ScoreBall : MonoBehaviour
{
    Vector2 force;
    float startTime;
    bool orderSwitched;

    public static ScoreBall NewScoreBall()
    {
        var sc = GameObject.Instantiate(GameState.instance.scoreBallPrefab);
        sc.SetActive(false);
        return sc.GetComponent<ScoreBall>();
    }

    public void Run(Vector3 pos, float size)
    {
        gameObject.SetActive(true);
        orderSwitched = false;
        // A previous flight may have raised sortingOrder to 300, so each run first restores the
        // prefab's order.
        GetComponent<SpriteRenderer>().sortingOrder = GameState.instance.scoreBallPrefab.GetComponent<SpriteRenderer>().sortingOrder;

        float offsetRadius = Random.Range(0f, size / 2f);
        // The angle is in radians for Sin and Cos; 6.28 is about one full turn.
        float angle = Random.Range(0f, 6.28f);

        transform.position = pos + new Vector3(offsetRadius * Mathf.Sin(angle), offsetRadius * Mathf.Cos(angle), 0);
        startTime = Time.time + Random.Range(0f, 0.5f);

        // Starts aimed at the score but turned up to 60° either way, so balls fan out before
        // curving in.
        force = Quaternion.Euler(0, 0, Random.Range(-60f, 60f)) * (GameState.instance.scorePosition - (Vector2)transform.position).normalized;
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Static, so the pulse rate limit and the running tween are shared by every score ball.
    /// </summary>
    static float lastCancel = 0;
    static int lastTween = 0;
    static Color lastSpotColor = Color.white;

    // Update is called once per frame
    void Update()
    {
        if (startTime > Time.time) return;
        var forceToCenter = (GameState.instance.scorePosition - (Vector2)transform.position).normalized * 6f;
        // Adding a pull toward the target and renormalizing turns the heading gradually while
        // speed stays at 15 units per second.
        force += forceToCenter * Time.deltaTime;
        force = force.normalized;

        Debug.DrawLine(transform.position, (Vector2)transform.position + forceToCenter, Color.red);
        Debug.DrawLine(transform.position, (Vector2)transform.position + force, Color.green);

        transform.Translate(force * Time.deltaTime * 15);
        // Rendered above the other sprites once the ball crosses y 0; the switch happens once per
        // run.
        if (!orderSwitched && transform.position.y > 0)
        {
            orderSwitched = true;
            GetComponent<SpriteRenderer>().sortingOrder = 300;
        }

        if (transform.position.y > GameState.instance.scorePosition.y)
        {
            // The object is returned to the pool before deactivation; Run resets the flag and the
            // order.
            GameState.instance.scoreBallsPool.FreeObject(this);
            gameObject.SetActive(false);
            // At most one pulse runs per 0.1 s, and the previous tween is cancelled first so two
            // scale tweens never run at once.
            if (lastCancel < Time.time - 0.1f)
            {
                LeanTween.cancel(lastTween);
                var scoreTransform = GameState.instance.scoreText.GetComponent<RectTransform>();
                var scoreLength = GameState.instance.world.Score().ToString().Length;
                // Longer scores pulse less: 4 digits give 1.2, 8 give about 1.11, and 11 or more
                // clamp to 1.05.
                var scale = Mathf.Clamp(1.2f - (scoreLength - 4) / 7f * 0.15f, 1.05f, 1.2f);

                scoreTransform.localScale = Vector3.one * scale;
                lastTween = LeanTween.scale(scoreTransform, Vector3.one, 0.15f).setEase(LeanTweenType.easeInCirc).id;

                lastCancel = Time.time;
            }
        }
    }
}
