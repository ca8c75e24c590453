// Stand-in for KopiLua (the Lua interpreter port): nothing of it is called; U_Result_PersonalInfoUI
// only names the namespace in a using.
namespace KopiLua { }
