/// <summary>
/// Lets an implementing object report whether it is acting as the singleton instance.
/// </summary>
interface ISingletonMonoBehaviour
{
    bool isSingletonObject { get; }

}
