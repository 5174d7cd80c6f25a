/*
 * Holds an ad type's current provider ID and its display limit.
 */
namespace Cydalor.Core.Ads {
    public class AdTypeConfig
    {
        public string ProviderId;
        public int DisplayCount;
    }
}
