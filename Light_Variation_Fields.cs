// The fields of Light_Variation, whose other part is Light_Variation.cs (its constructor gives the defaults).
public partial class Light_Variation
{
    /// <summary>
    /// Public fields are serialized by Unity and can be set in the Inspector.
    /// </summary>
    public float minIntensity;
    public float maxIntensity;
    public float variationSpeed;
    public bool enableVariation;
    private bool increase;
    private bool decrease;
}
