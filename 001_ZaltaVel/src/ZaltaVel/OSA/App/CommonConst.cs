namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Base of the OSA property-name constant holders (OSAScan.PropName).
    /// </summary>
    public class CommonConst
    {
    }
}
