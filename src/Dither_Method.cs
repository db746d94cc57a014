/// <summary>
/// Dither algorithms, listed in the same order as the dialog's dither choices.
/// </summary>
public enum Dither_Method
{
    Burkes, Floyd, JNN, Ordered, Sierra, Stucki,
    FloydIM, None, imchecker, imo22, imo33, imo88,
    imh44, imh66, imh88, imh44o, imh66o, imh88o,
    imc55b, imc55w, imc77b, imc77w
}
