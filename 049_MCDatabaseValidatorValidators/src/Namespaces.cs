// A namespace that three validators import and that holds no type of its own in this slice of the program.
namespace RenroTo.General { }
