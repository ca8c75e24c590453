namespace Ixvirex.Tank.UI.V3 { }
