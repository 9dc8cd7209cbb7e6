namespace LordaRen
{
}
