namespace Logic
{
    interface IBuff
    {
    }
}
