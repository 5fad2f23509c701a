// Stand-ins of Unity namespaces that the code only imports (nothing in them is used).
namespace UnityEngine.SceneManagement
{
	static class SceneManager
	{
	}
}

namespace UnityEngine.Assertions
{
	static class Assert
	{
	}
}
