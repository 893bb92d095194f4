/*
 * Renders a Spot with sprites, a TextMeshPro label, LeanTween tweens and audio clips, as the
 * ISpotRenderer that Spot calls. Colors come from the spot's ball, or from the shared gradient
 * during the color boost. Auto spots switch to a material fed with one color per accepted ball id.
 * Render eases the scale each frame toward a target that pulses when idle and swells then shrinks
 * during a hold. MegaFlash plays the finish, spawns score balls and schedules DestroySpot, and
 * LateUpdate rewrites the label at most once per frame.
 */
using TMPro;
using UnityEngine;

public class SpotRendererFirst : MonoBehaviour, ISpotRenderer {

    Spot spot;
    TextMeshPro textMesh;

    SpriteRenderer mainSprite;
    SpriteRenderer backgroundSprite;
    SpriteRenderer backgroundSectorsSprite;

    static bool shaderInitialized = false;

    float currentScale = 1;

    public Color color;
    Color colorAlpha;

    Color lastFlashColor = Color.white;

    void initShader() {
        if (!shaderInitialized) {

            shaderInitialized = true;
        }
    }

    void Awake() {

        spot = GetComponent<Spot>();
        textMesh = GetComponentInChildren<TextMeshPro>();
        mainSprite = GetComponent<SpriteRenderer>();
        // Background and sector sprites are picked by their index in the GetComponentsInChildren
        // array, so the child renderer order must stay as it is.
        backgroundSprite = GetComponentsInChildren<SpriteRenderer>()[1];
        backgroundSectorsSprite = GetComponentsInChildren<SpriteRenderer>()[2];
    }

    public void ResetSpot() {
        mainSprite.transform.localScale = Vector2.one;
        backgroundSprite.transform.localScale = Vector3.one;

        currentScale = spot.size;

        needUpdateText = true;
    }

    public void Init() {

    }

    public float Size() {
        return currentScale;
    }

    bool needUpdateText;
    string needUpdateTextValue = string.Empty;

    public void SetText(string text) {
        needUpdateText = true;
        needUpdateTextValue = text;
    }

    public Material nonAutoMaterial;
    public Material autoMaterial;

    public void SetColor(Color c) {
        color = c;
        // colorAlpha is the same color fully transparent, used to hide the background between
        // flashes.
        colorAlpha = c; colorAlpha.a = 0;

        mainSprite.color = c;
        lastFlashColor = c;


        int len = 0;
        int id = spot.ball.id;

        if (spot.isAutoSpot) {
            mainSprite.material = autoMaterial;
            backgroundSectorsSprite.material = autoMaterial;

            // Fills _Color1, _Color2 and so on from the spot's own id downward in steps of
            // colorGroup, the same ids Spot adds to its colors set, then writes that count to
            // _ColorsCount.
            while (id > 0) {
                if (GameState.instance.world.BallAuto(id) && spot.CanAttract(id)) {
                    len++;
                    var ball = GameState.instance.world.GetBall(id);
                    Color ballColor = ball.Color();
                    mainSprite.materials[0].SetColor("_Color" + len, ballColor);
                    backgroundSectorsSprite.materials[0].SetColor("_Color" + len, ballColor);
                }
                id -= GameConstants.colorGroup;
            }

            backgroundSectorsSprite.materials[0].SetFloat("_Alpha", 1);
            backgroundSectorsSprite.materials[0].SetInt("_ColorsCount", len);
            mainSprite.materials[0].SetInt("_ColorsCount", len);
            mainSprite.materials[0].SetFloat("_Alpha", 1);

            mainSprite.enabled = false;
        } else {
            len = 1;
        }

        if (spot.isAutoSpot) {
            this.backgroundSprite.color = this.colorAlpha;
            this.textMesh.color = GameConstants.backgroundColor;
        } else {
            this.backgroundSprite.color = this.colorAlpha;
            this.textMesh.color = color;
        }
    }

    public void ResetColor() {
        if (BoostManager.color != null && BoostManager.color.Boosted()) {
            SetColor(GameState.instance.colorGradient);
        } else {
            SetColor(spot.ball.Color());
        }
    }

    public void Flash(Color color) {
        // Auto spots only bump their scale to 110% of size, which Render then eases back, and
        // refresh the label.
        if (spot.isAutoSpot) {
            currentScale = spot.size * 1.1f;
            needUpdateText = true;
            return;
        }
        PlayShort();

        this.backgroundSprite.transform.localScale = Vector3.one;
        LeanTween.cancel(this.backgroundSprite.gameObject);

        var alpha = backgroundSprite.color.a;

        this.lastFlashColor = color;

        // Outside a hold the label takes the flash color; during a hold it keeps its hold color
        // and a light vibration plays instead.
        if (spot.startHold == 0) {
            this.textMesh.color = color;
        } else {
            VibrationManager.LightFeedback();
        }

        color.a = alpha;

        this.backgroundSprite.color = color;
        // The background fades in over 0.4 seconds and goes back to transparent unless a hold is
        // running when the fade ends.
        LeanTween.alpha(this.backgroundSprite.gameObject, 1, 0.4f).setFrom(0).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
            if (spot.startHold == 0) {
                this.backgroundSprite.color = this.colorAlpha;
            }
        });
        needUpdateText = true;
    }

    public void MegaFlash(BigInteger reward) {
        PlayLong();
        if (spot.startHold > 0) {
            VibrationManager.MediumFeedback();
        }

        this.mainSprite.color = new Color(0, 0, 0, 0);
        this.backgroundSectorsSprite.color = new Color(0, 0, 0, 0);
        mainSprite.materials[0].SetFloat("_Alpha", 0);
        backgroundSectorsSprite.materials[0].SetFloat("_Alpha", 0);
        this.GetComponent<Collider2D>().enabled = false;

        LeanTween.cancel(this.backgroundSprite.gameObject);
        this.GetComponentsInChildren<SpriteRenderer>()[1].color = color;

        // Timeline: the background grows threefold over 1.2 s and fades over 1 s after a 0.2 s
        // delay. The reward text fades from 1.2 s to 1.5 s, and DestroySpot runs at 1.6 s.
        const float animationDelay = 0.2f, animationDuration = 1f, textAnimationDuration = 0.3f, spotDestroyDelay = 0.1f;

        LeanTween.alpha(this.backgroundSprite.gameObject, 0, animationDuration).setDelay(animationDelay).setEase(LeanTweenType.easeOutExpo);
        LeanTween.scale(this.backgroundSprite.gameObject, Vector3.one * 3, animationDelay + animationDuration).setEase(LeanTweenType.easeOutCubic);

        if (reward > 0) {
            this.textMesh.text = "+" + UITools.NumberToText(reward);
            this.textMesh.color = Color.white;

            LeanTween.alpha(this.textMesh.gameObject, 0, textAnimationDuration).setDelay(animationDelay + animationDuration).setOnComplete(() => this.textMesh.text = string.Empty);
        } else {
            this.textMesh.text = string.Empty;
        }

        LeanTween.delayedCall(animationDelay + animationDuration + textAnimationDuration + spotDestroyDelay, () => {
            spot.DestroySpot();
        });

        // Twenty score balls are taken from the shared pool and launched from the spot's position.
        for (int i = 0; i < 20; i++) {
            var scoreBall = GameState.instance.scoreBallsPool.GetObject();
            scoreBall.Run(this.transform.position, spot.size);
        }
    }

    public void HoldStart() {
        this.backgroundSprite.color = color;
        this.textMesh.color = GameConstants.backgroundColor;
    }

    public void HoldEnd() {
        StopLong();

        // After a hold the label and main sprite show the last flash color at 30% opacity until
        // HoldUnlock restores full color.
        var c = lastFlashColor;
        c.a = 0.3f;

        this.backgroundSprite.color = colorAlpha;
        this.textMesh.color = mainSprite.color = c;
    }

    public void HoldUnlock() {
        this.textMesh.color = mainSprite.color = this.color;
    }

    public void Touch() {
        this.currentScale = spot.size + 1;
    }

    public void Render() {

        float desiredSize = 0;
        float pulseSize = 0.35f;
        float animationSpeed = 2;

        float pulseSpeed = 5;

        if (BoostManager.magneto != null && BoostManager.magneto.Boosted()) {
            pulseSpeed = 1.5f;
        }

        if (spot.startHold == 0) {
            // Idle size is a triangle wave between size and size + 0.35. With pulseSpeed 5 one
            // cycle takes 0.7 × 5 = 3.5 seconds, or 1.05 seconds while the magneto boost runs.
            desiredSize = spot.size + Mathf.Abs(pulseSize - (Time.time / pulseSpeed) % (2 * pulseSize));
        } else {
            float timeSinceHoldStart = Time.time - spot.startHold;

            if (timeSinceHoldStart < GameState.instance.world.Settings().hold_delay) {
                animationSpeed = 3;
                desiredSize = spot.size + 0.3f;
            } else {
                // After hold_delay the target shrinks from at most size + 1 down to size at two
                // seconds into the hold; at one second it is size + 0.5. The easing speed
                // meanwhile rises to at most 4.
                desiredSize = spot.size + 1 - Mathf.Min(1, timeSinceHoldStart / 2);
                animationSpeed = Mathf.Min(4, 2 + timeSinceHoldStart);
            }

        }

        // Scale moves toward the target by at most speed × deltaTime per frame: at speed 2 and 60
        // frames per second, about 0.033.
        currentScale += Mathf.Clamp(desiredSize - currentScale, -Time.deltaTime * animationSpeed, Time.deltaTime * animationSpeed);

        transform.localScale = Vector3.one * currentScale;
    }

    public void LateUpdate() {
        if (needUpdateText) {
            needUpdateText = false;
            // The label is rebuilt from goal minus score, so several SetText or Flash calls in one
            // frame cost one text update.
            textMesh.text = UITools.NumberToText(spot.goal - spot.score);
        }
    }
    static int indexPlayedShort = 0;

    float lastPlayedShort = 0;
    public AudioClip[] sounds;

    public void PlayShort() {
        if (!GameState.instance.storage.soundEnabled) {
            return;
        }
        // Short sounds play at most once every 0.09 seconds per spot, and only during a hold.
        if (Time.time - lastPlayedShort < 0.09f)
            return;

        if (spot.startHold == 0) {
            return;
        }

        lastPlayedShort = Time.time;
        indexPlayedShort++;
        // Clips come in blocks of six per color group, so sounds needs six clips per group. The
        // shared counter picks the clip within a block and the id's remainder picks the block. For
        // example, a counter of 7 with remainder 2 plays clip 1 + 12 = 13.
        int index = indexPlayedShort % 6;
        index += 6 * (spot.ball.id % GameConstants.colorGroup);
        AudioSource source = GetComponent<AudioSource>();
        source.PlayOneShot(sounds[index]);
    }

    public AudioClip[] soundsNew;
    public AudioClip spotFinish;

    public void PlayLong() {
        if (!GameState.instance.storage.soundEnabled) {
            return;
        }
        // The finish clip also plays only while the spot is held.
        if (spot.startHold == 0) {
            return;
        }

        AudioSource source = GetComponent<AudioSource>();
        source.PlayOneShot(spotFinish);
    }

    public void StopLong() {
    }
}
