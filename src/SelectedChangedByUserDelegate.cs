namespace GarroRa
{
    /// <summary>
    /// 用户进行操作的选项
    /// </summary>
    /// <param name="selectedIntex"></param>
    public delegate void SelectedChangedByUserDelegate(int selectedIntex);
   
}
