/*
 * Holds one on-screen text that fades in, stays, then fades out, advanced by GuiManager.Update and
 * drawn in OnGUI until Vanished is set. The hold-and-fade countdown starts only after the fade-in
 * finishes. With timeTillVanish 1 and vanishTime 0.5, the text holds 1 second and then fades over
 * 0.5.
 */
using UnityEngine;

public class GuiVanishingText
{
    private string text;
    private Vector2 position;
    private Vector2 relativeAnchor;
    private Color color;
    private Font font;
    private float fontSize;
    private TextAlignment alignment;
    private float timeLeft;
    private float vanishStartTime;
    private float startAlpha;
    private Countdown appearingCountdown;

    public bool Vanished { get; private set; }

    public GuiVanishingText(string text, Vector2 position, Vector2 relativeAnchor, Color color, Font font, float fontSize, float timeTillVanish, float vanishTime, float appearTime, TextAlignment alignment = TextAlignment.Left)
    {
        this.text = text;
        this.position = position;
        this.relativeAnchor = relativeAnchor;
        this.color = color;
        this.font = font;
        this.fontSize = fontSize;
        // The caller's alpha is kept so both fades scale to it, e.g. 0.5 for point popups.
        this.startAlpha = color.a;
        this.alignment = alignment;
        this.timeLeft = timeTillVanish + vanishTime;
        this.vanishStartTime = vanishTime;
        this.Vanished = false;
        if (appearTime > 0.0f)
        {
            this.appearingCountdown = new Countdown(appearTime);
            this.color.a = 0.0f;
        }
    }

    public void Update()
    {
        // While fading in, timeLeft is not reduced, so the fade-in adds to the total lifetime.
        if (this.appearingCountdown != null && this.appearingCountdown.TimeLeft > 0.0f)
        {
            if (this.appearingCountdown.Update(Time.smoothDeltaTime))
            {
                this.color.a = this.startAlpha;
            }
            else
            {
                this.color.a = this.appearingCountdown.Percent * this.startAlpha;
            }
            return;
        }

        this.timeLeft -= Time.smoothDeltaTime;

        if (this.timeLeft < 0.0f)
        {
            this.Vanished = true;
        }
        else if (this.timeLeft < this.vanishStartTime)
        {
            // Alpha falls linearly over the last vanishStartTime seconds. With 0.25 of 0.5 left
            // and a start alpha of 1, it is 0.5.
            this.color.a = this.timeLeft / this.vanishStartTime * this.startAlpha;
        }
    }

    public void Draw()
    {
        UnityHelper.SetFont(this.font, this.fontSize);
        UnityHelper.ShowText(this.text, this.position, this.relativeAnchor, this.color, this.alignment, false, true);
    }

    public Rect GetRect()
    {
        return UnityHelper.GetTextRect(this.font, this.fontSize, text, this.position, this.relativeAnchor, true);
    }
}
