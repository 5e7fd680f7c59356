namespace Logic
{
    interface IMapObj
    {
    }
}
