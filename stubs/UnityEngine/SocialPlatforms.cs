// Stand-in for Unity's social platforms (UnityEngine.SocialPlatforms): nothing of it is called;
// U_Result_PersonalInfoUI only names the namespace in a using.
namespace UnityEngine.SocialPlatforms { }
