using Newtonsoft.Json;

namespace Template.Helpers
{
    /// <summary>
    /// Base of data classes whose ToString gives their JSON, so logging one shows its values.
    /// </summary>
    public class ToStringSerializedJson
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
