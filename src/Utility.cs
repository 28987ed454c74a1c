/// <summary>
/// The namespace that ContainerClosetMenu uses; it holds nothing that the game calls.
/// </summary>
namespace Utility
{
}
