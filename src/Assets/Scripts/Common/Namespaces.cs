// 引用到但没有内容的命名空间
namespace MyTools { }
namespace GameSystem.Ulit { }
