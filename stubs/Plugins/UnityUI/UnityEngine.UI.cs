// Stands in for Unity's UI assembly (UnityEngine.UI): the game names its namespace and uses none of its types.
namespace UnityEngine.UI { }
