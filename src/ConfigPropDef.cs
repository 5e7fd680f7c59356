//本文件由KuaFuTool自动生成 请勿手动修改
 /// 属性名称
 ///=====
 ///Name;	Value;	Comment
 ///string;	double;	string
 ///名称;	值;	日志打印中文说明
 class ConfigPropDef : Logic.ConfigText<ConfigPropDefLine>
 {
     public ConfigPropDef() { }

     public override void Load(string fileName)
     {
         base.Load(fileName);
     }
};

class ConfigPropDefLine
{
    public string Name;
    public double Value;
    public string Comment;
};
