# Builds both programs and the stand-ins of the device (stubs/) into bin/ with Mono's compiler.
MCS = mcs -nologo
BIN = bin

all: $(BIN)/Export_System_Information.exe $(BIN)/Export_System_Information.2.exe \
     $(BIN)/libcoredll.so $(BIN)/AutoInit_multi_port_driver.exe

$(BIN)/PACNET.dll: $(wildcard stubs/PACNET/*.cs)
	mkdir -p $(BIN)
	$(MCS) -target:library -unsafe -out:$@ $^

$(BIN)/Export_System_Information.exe: src/Program.cs src/TIniFile.cs $(BIN)/PACNET.dll
	$(MCS) -r:$(BIN)/PACNET.dll -out:$@ src/Program.cs src/TIniFile.cs

$(BIN)/Export_System_Information.2.exe: src/Program.2.cs src/TIniFile.cs $(BIN)/PACNET.dll
	$(MCS) -r:$(BIN)/PACNET.dll -out:$@ src/Program.2.cs src/TIniFile.cs

$(BIN)/libcoredll.so: stubs/coredll.c
	mkdir -p $(BIN)
	cc -shared -fPIC -o $@ $<

$(BIN)/AutoInit_multi_port_driver.exe: stubs/AutoInit_multi_port_driver.cs
	mkdir -p $(BIN)
	$(MCS) -out:$@ $<

test: all
	dotnet test tests

clean:
	rm -rf $(BIN)

.PHONY: all test clean
